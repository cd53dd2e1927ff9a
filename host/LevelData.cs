// The Inspector's level data: reads a world's levels and dreams from Resources/Worlds/World{w}.json,
// and holds the tutorial steps of world 0 levels 0 and 1, which fit their grids in Resources/GridLevels/World0.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public static class LevelData
{
    /// <summary>
    /// One world's file: its eight levels and its dreams, as the Inspector holds them.
    /// </summary>
    private class WorldFile
    {
        public LevelStat[] levels = new LevelStat[0];
        public List<LevelDream> dreams = new List<LevelDream>();
    }

    /// <summary>
    /// Fills the world's LevelStatManager.levels_ (level and world numbers set) and its dreams.
    /// </summary>
    public static void FillWorld(LevelStatManager lsm, TheDream dream, int world)
    {
        TextAsset asset = Resources.Load("Worlds/World" + world) as TextAsset;
        if (asset == null)
        {
            throw new InvalidOperationException("no level data Resources/Worlds/World" + world + ".json");
        }
        // Read with LitJson, as GridLevel reads the grids.
        WorldFile data = JsonMapper.ToObject<WorldFile>(asset.text);
        for (int i = 0; i < data.levels.Length; i++)
        {
            data.levels[i].levelId = i;
            data.levels[i].worldId = world;
        }
        lsm.levels_ = data.levels;
        if (dream != null)
        {
            dream.dreams = data.dreams;
        }
    }

    /// <summary>
    /// The tutorial steps of world 0 level 0 or 1; any other level has none.
    /// </summary>
    public static List<TutorialHighlight.TutorialStep> TutorialSteps(int level)
    {
        List<TutorialHighlight.TutorialStep> steps = new List<TutorialHighlight.TutorialStep>();
        if (level == 0)
        {
            // Level_0_0 (4 x 4): row 0 holds colour 1, colour 1, a gap, colour 2; the first cannon
            // seed is colour 1, so the tap into column 2 completes the first target, the 3Line.
            steps.Add(Tap(2));
            steps.Add(Swipe(true, 0, 1, 2));
            // The seeds above fall: row 0 then holds a colour 2 Dash, the next target.
            steps.Add(Free());
        }
        else if (level == 1)
        {
            // Level_0_1 (5 x 5): colour 1 at (0,0) and (0,1); the first cannon seed (colour 1) lands
            // on (1,1) and makes the first target, a Corner: right, then up.
            steps.Add(Tap(1));
            steps.Add(Swipe(false, 0, 1, 6));
            // Row 0 is then colour 2, a gap, colour 2, colour 2: the second cannon seed (colour 2)
            // fills the gap for the next target, the 3Line.
            steps.Add(Tap(1));
            steps.Add(Swipe(false, 0, 1, 2));
            // The heroine then fills the grid (XManager.RuyaPreparingGrid) and the player finds a shape alone.
            TutorialHighlight.TutorialStep free = Free();
            free.fillGridFirst = true;
            steps.Add(free);
        }
        return steps;
    }

    private static TutorialHighlight.TutorialStep Tap(int column)
    {
        TutorialHighlight.TutorialStep step = new TutorialHighlight.TutorialStep();
        step.input = TutorialHighlight.PlayerInput.Tap;
        step.tapColumn = column;
        return step;
    }

    private static TutorialHighlight.TutorialStep Swipe(bool completesGoal, params int[] cells)
    {
        TutorialHighlight.TutorialStep step = new TutorialHighlight.TutorialStep();
        step.input = TutorialHighlight.PlayerInput.Both;
        step.swipeCells = new List<int>(cells);
        step.completesGoal = completesGoal;
        return step;
    }

    private static TutorialHighlight.TutorialStep Free()
    {
        TutorialHighlight.TutorialStep step = new TutorialHighlight.TutorialStep();
        step.input = TutorialHighlight.PlayerInput.User;
        return step;
    }
}
