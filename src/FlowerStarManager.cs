using System;
using UnityEngine;

/// <summary>
/// Hands the level's flower stars to seeds as the level goes on. A star rides on its seed and is
/// collected when the seed is swiped away; each collected star is reported through addStar with
/// the colour of the seed that carried it. At most three stars a level.
/// </summary>
public class FlowerStarManager : MonoBehaviour
{
    private const int MAXSTARS = 3;

    /// <summary>
    /// The three stars, each on a GameObject of its own.
    /// </summary>
    [SerializeField] private FlowerStar[] _Stars;
    [SerializeField] private RuyaInGame _Ruya;

    private Action<int> addStar;
    private int[] starMoves = new int[MAXSTARS];
    private int starsGiven;
    private int movesMade;

    internal void MStart(Action<int> addStar)
    {
        this.addStar = addStar;
        for (int i = 0; i < _Stars.Length; i++)
        {
            _Stars[i].MStart(StarCollected);
        }
    }

    /// <summary>
    /// Plans the moves after which each star is handed out. Easier levels (lower difficulty
    /// values) give them sooner: with 16 moves the first difficulty gives moves 2, 5 and 8, the
    /// third gives 4, 8 and 12.
    /// </summary>
    internal void PrepFlowers(int maxMoves, LevelStat.difficulty difficulty)
    {
        ResetLevel();
        int parts = 6 - (int)difficulty;
        if (parts < MAXSTARS + 1)
        {
            parts = MAXSTARS + 1;
        }
        for (int i = 0; i < MAXSTARS; i++)
        {
            starMoves[i] = (maxMoves * (i + 1)) / parts;
        }
    }

    /// <summary>
    /// The seed next to be thrown gets the next star once enough moves are made.
    /// </summary>
    internal void ActivatedNewSeed(X seed)
    {
        if (starsGiven >= MAXSTARS || movesMade < starMoves[starsGiven])
        {
            return;
        }
        FlowerStar star = FindFreeStar();
        if (star != null)
        {
            star.SetToSeed(seed);
            starsGiven++;
        }
    }

    internal void ShapeSwiped()
    {
        movesMade++;
    }

    /// <summary>
    /// Takes every star back from the seeds for a new attempt.
    /// </summary>
    internal void ResetLevel()
    {
        movesMade = 0;
        starsGiven = 0;
        for (int i = 0; i < _Stars.Length; i++)
        {
            _Stars[i].Reset();
        }
    }

    private FlowerStar FindFreeStar()
    {
        for (int i = 0; i < _Stars.Length; i++)
        {
            if (!_Stars[i].isActive)
            {
                return _Stars[i];
            }
        }
        return null;
    }

    private void StarCollected(FlowerStar star)
    {
        addStar(star.Colour);
        _Ruya.AddStarFlower();
    }
}
