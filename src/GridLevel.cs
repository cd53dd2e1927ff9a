/*
 * Loads a level from Resources text assets and turns it into row-by-column arrays: cell states,
 * seed colours, segment ids, starting shapes and seeds. SetJson must run first, since every loader
 * reads itemData or levelSegments from it. LoadSegments also needs RowCount and ColCount, which
 * LoadLevelGrid or LoadSeedGrid set. Each flat JSON list fills the top row first: index 0 goes to
 * row RowCount-1, column 0, and indices then move right and down. The column scans treat row 0 as
 * the bottom.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// JsonMapper fills this from a JSON key named Round1Segments, holding one segment id per cell in
/// the same top-row-first order as the grid.
/// </summary>
[System.Serializable]
public class LevelSegments
{
    [SerializeField]
    public int[] Round1Segments;
}
public class GridLevel : MonoBehaviour
{
    TextAsset jsonString;
    JsonData itemData;
    JsonData tempSaveData;

    public int RowCount;
    public int ColCount;

    public bool IntroRandom;

    public int[,] array2Da;
    /// <summary>
    /// Allocated in LoadLevelGrid. Nothing in this class assigns its cells, yet the column scans
    /// and FindCell read them.
    /// </summary>
    public GridCell[,] gridCell2D;

    private int[,] segmentArray;

    LevelSegments levelSegments;

    internal bool CheckHasBlockInCol(int col)
    {
        //Check the column for bricks, boulders, clear cells
        for (int i = 0; i < RowCount; ++i)
        {
            if (XManager.CannotPassThroughCell(gridCell2D[i, col].gridState))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scans from row RowCount-1 down, so it returns the top-most blocking row, or -1 when the
    /// column is open.
    /// </summary>
    internal int FindHighestBlockInCol(int col)
    {
        //Check the column for bricks, boulders, clear cells - check from the top
        for (int i = RowCount - 1; i >= 0; --i)
        {
            if (XManager.CannotPassThroughCell(gridCell2D[i, col].gridState))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Scans upward from row 0, so it returns the bottom-most blocking row, or -1 when the column
    /// is open.
    /// </summary>
    internal int FindLowestBlockInCol(int col)
    {
        //Check the column for bricks, boulders, clear cells - check from the bottom
        for (int i = 0; i < RowCount; ++i)
        {
            if (XManager.CannotPassThroughCell(gridCell2D[i, col].gridState))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Arguments come column first, but the array is indexed row first.
    /// </summary>
    internal int _LevelSegmentVal(int col, int row)
    {
        return segmentArray[row, col];
    }

    void Awake()
    {
        // Gives levelSegments a value before SetJson replaces it. Round1Segments stays null until
        // then.
        levelSegments = new LevelSegments();
    }

    internal void SetJson(string levelID, ref LevelStat lvl)
    {
        // With worldId 2 and levelID "5" this loads "GridLevels/World2/Level_2_5". The segment
        // asset below uses the same name under "Segments".
        jsonString = Resources.Load("GridLevels/World" + lvl.worldId + "/Level_" + lvl.worldId + "_" + levelID) as TextAsset;
        itemData = JsonMapper.ToObject(jsonString.ToString());

        string segLvl = "Segments/World" + lvl.worldId + "/Level_" + lvl.worldId + "_" + levelID;
        TextAsset SegmentLevels = Resources.Load(segLvl) as TextAsset;
        levelSegments = JsonMapper.ToObject<LevelSegments>(SegmentLevels.ToString());
    }

    internal GridCell FindCell(int row, int colum)
    {
        // Out-of-range coordinates return null instead of throwing, so callers can probe
        // neighbours at the edges.
        if (row >= 0 && row < RowCount && colum >= 0 && colum < ColCount)
        {
            return gridCell2D[row, colum];
        }
        return null;
    }



    public void LoadLevelGrid(ref LevelStat lvl)
    {

        RowCount = (int)itemData["RowCount"];
        ColCount = (int)itemData["ColCount"];

        int cellCount = RowCount * ColCount;


        array2Da = new int[RowCount, ColCount];
        gridCell2D = new GridCell[RowCount, ColCount];
        // With RowCount 3 and ColCount 2, indices 0 and 1 go to row 2, indices 2 and 3 to row 1,
        // and indices 4 and 5 to row 0.
        int j = RowCount - 1;
        int k = 0;
        int bubbleNum = 0;
        int glassTotal = 0;
        int[] glassArr = new int[4];
        for (int i = 0; i < cellCount; ++i)
        {
            if (k >= ColCount)
            {
                k = 0;
                j--;
            }
            array2Da[j, k] = (int)itemData["GridStateLevels"][0]["RoundGridVals_0"][i];

            if (array2Da[j, k] == (int)XManager.GridStateNumbers.Bubble)
            {
                bubbleNum++;
            }
            else if (array2Da[j, k] == (int)XManager.GridStateNumbers.Glass_01 || array2Da[j, k] == (int)XManager.GridStateNumbers.Glass_02 || array2Da[j, k] == (int)XManager.GridStateNumbers.Glass_03)
            {
                // RoundGridVals_1 stores colours from 1, so subtracting 1 gives the 0-based index
                // into glassArr. Glass tallied per colour feeds SetGlass below.
                int col = (int)itemData["GridStateLevels"][0]["RoundGridVals_1"][i] - 1;
                glassArr[col] += 1;
                glassTotal++;
            }
            k += 1;
        }
        // Bubble and glass totals go only to the first round.
        lvl.rounds[0].SetBubbles(bubbleNum);
        lvl.rounds[0].SetGlass(glassTotal, glassArr);
    }


    public void LoadSegments()
    {

        segmentArray = new int[RowCount, ColCount];

        int j = RowCount - 1;
        int k = 0;
        // segmentArray.Length is RowCount*ColCount, so Round1Segments needs at least that many
        // entries.
        for (int i = 0; i < segmentArray.Length; ++i)
        {
            if (k >= ColCount)
            {
                k = 0;
                j--;
            }
            segmentArray[j, k] = levelSegments.Round1Segments[i];
            k += 1;
        }
    }

    public void LoadSeedGrid(out int[,] seedCols)
    {

        RowCount = (int)itemData["RowCount"];
        ColCount = (int)itemData["ColCount"];

        int cellCount = RowCount * ColCount;

        int[,] seedColours = new int[RowCount, ColCount];
        int j = RowCount - 1;
        int k = 0;
        for (int i = 0; i < cellCount; ++i)
        {
            if (k >= ColCount)
            {
                k = 0;
                j--;
            }
            // The same 1-based-to-0-based colour shift as the glass tally, giving -1 for cells
            // stored as 0.
            seedColours[j, k] = (int)itemData["GridStateLevels"][0]["RoundGridVals_1"][i] - 1;
            k += 1;
        }
        seedCols = seedColours;
    }

    public void LoadStartingShapes(out int[] shapeOrder)
    {
        int[] startingShapes = new int[10];
        // Exactly ten shapes are read, whatever length RoundGridVals_2 has.
        for (int i = 0; i < 10; ++i)
        {
            startingShapes[i] = (int)itemData["GridStateLevels"][0]["RoundGridVals_2"][i];
        }
        shapeOrder = startingShapes;
    }

    public void LoadStartingSeeds(out List<int> seedOrder)
    {
        // Capacity comes from the JSON array's length, but the loop below always reads exactly ten
        // entries.
        List<int> startingSeeds = new List<int>(itemData["GridStateLevels"][0]["RoundGridVals_3"].Count);


        for (int i = 0; i < 10; ++i)
        {
            startingSeeds.Add((int)itemData["GridStateLevels"][0]["RoundGridVals_3"][i]);
        }
        seedOrder = startingSeeds;
    }
}
