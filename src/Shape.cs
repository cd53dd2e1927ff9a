/// <summary>
/// Holds one shape's data: its ShapeManager name, a 2-D array of swipe directions, an array of
/// combination lengths, the lowest and highest swipe counts, and a random chance with a min/max
/// range. The internal constructor sets everything but the range, which stays at 0 and 0 until
/// SetRandomRange is called.
/// </summary>
public class Shape
{
    private int randomChance;
    private int randomRangeMin;
    private int randomRangeMax;

    internal ShapeManager.ShapeNumbers shapeName;
    internal ShapeManager.direction[,] swipeCombination;
    internal int[] combinationLength;

    internal int numberOfCombination;
    internal int lowestShapeNumSwipes;
    internal int highestShapeNumSwipes;

    /// <summary>
    /// combNum is stored as given and is not derived from comb's size. chance becomes the random
    /// chance.
    /// </summary>
    internal Shape(ShapeManager.ShapeNumbers name, ShapeManager.direction[,] comb, int combNum, int[] length, int lowest, int highest, int chance)
    {
        shapeName = name;
        swipeCombination = comb;
        numberOfCombination = combNum;
        combinationLength = length;
        lowestShapeNumSwipes = lowest;
        highestShapeNumSwipes = highest;
        SetRandomChance(chance);
    }


    internal int GetRandomChance()
    {
        return randomChance;
    }
    private void SetRandomChance(int value)
    {
        randomChance = value;
    }

    internal int GetRandomRangeMin()
    {
        return randomRangeMin;
    }

    internal int GetRandomRangeMax()
    {
        return randomRangeMax;
    }

    internal void SetRandomRange(int min, int max)
    {
        randomRangeMin = min;
        randomRangeMax = max;
    }
}
