using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One a world: holds the world's eight levels, whether the world is unlocked, and which level was
/// played last. The level data (colours, targets, moves, shapes, difficulty) is filled as the
/// Inspector would; the progress is saved by each LevelStat.
/// </summary>
public class LevelStatManager : MonoBehaviour
{
    /// <summary>
    /// The colours in play and the shapes left out of a level.
    /// </summary>
    [Serializable]
    public class LevelInfo
    {
        public bool hasColOne;
        public bool hasColTwo;
        public bool hasColThree;
        public bool hasColFour;
        /// <summary>
        /// Names from ShapeManager._ShapeNames.
        /// </summary>
        public string[] shapesNOTToInclude = new string[0];
    }

    /// <summary>
    /// The level is lost when the moves run out.
    /// </summary>
    public interface DefeatConditions
    {
        int swipeCount { get; }
    }

    /// <summary>
    /// Seeds to score per colour slot, 0 to 3.
    /// </summary>
    public interface WinConditions
    {
        int colourTarget1 { get; }
        int colourTarget2 { get; }
        int colourTarget3 { get; }
        int colourTarget4 { get; }
    }

    public interface GlassFeature
    {
        bool GetIsInIce(int colour);
    }

    /// <summary>
    /// One round of a level. Moves and targets come with the level data; the bubble and glass
    /// counts are set by GridLevel from the grid when the level loads.
    /// </summary>
    [Serializable]
    public class Round : DefeatConditions, WinConditions, GlassFeature
    {
        public int swipeCount;
        public int colourTarget1;
        public int colourTarget2;
        public int colourTarget3;
        public int colourTarget4;
        public int numberOfBubblesToPop;
        public int numberOfGlass;
        public int[] numberOfGlassPerColours = new int[4];

        int DefeatConditions.swipeCount { get { return swipeCount; } }
        int WinConditions.colourTarget1 { get { return colourTarget1; } }
        int WinConditions.colourTarget2 { get { return colourTarget2; } }
        int WinConditions.colourTarget3 { get { return colourTarget3; } }
        int WinConditions.colourTarget4 { get { return colourTarget4; } }

        /// <summary>
        /// A colour's goal is in ice when glass of that colour lies on the grid.
        /// </summary>
        bool GlassFeature.GetIsInIce(int colour)
        {
            return numberOfGlassPerColours[colour] > 0;
        }

        internal void SetBubbles(int bubbles)
        {
            numberOfBubblesToPop = bubbles;
        }

        internal void SetGlass(int glassTotal, int[] glassPerColour)
        {
            numberOfGlass = glassTotal;
            numberOfGlassPerColours = glassPerColour;
        }
    }

    public LevelStat[] levels_ = new LevelStat[0];

    /// <summary>
    /// The world's dreams, shown on the level buttons.
    /// </summary>
    [SerializeField]
    private TheDream _Dreams;

    private int worldNum;

    private bool worldUnlocked;

    private int lastPlayedLevel = -1;

    /// <summary>
    /// The world's file; LevelStat and World save their tags in it too.
    /// </summary>
    internal static string WorldFile(int world)
    {
        return GameControl.currentDir + "Worlds/" + "World" + world.ToString() + ".es";
    }

    internal static string WorldPath(int world, string tag)
    {
        return WorldFile(world) + "?tag=" + tag + "&encrypt=true&encryptiontype=obfuscate&password=" + GameControl.password;
    }

    internal bool AllLevelsComplete
    {
        get
        {
            for (int i = 0; i < levels_.Length; i++)
            {
                if (!levels_[i].levelAcheived)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// World 0 is always unlocked; the others once ActivateWorld has run for them.
    /// </summary>
    internal bool WorldUnlocked
    {
        get { return worldUnlocked || worldNum == 0; }
    }

    /// <summary>
    /// Levels done, 0 to 8.
    /// </summary>
    internal int LevelsCompleted
    {
        get
        {
            int done = 0;
            for (int i = 0; i < levels_.Length; i++)
            {
                if (levels_[i].levelAcheived)
                {
                    done++;
                }
            }
            return done;
        }
    }

    /// <summary>
    /// The level played last in this world; before any play, the first level not yet done.
    /// </summary>
    internal int LastPlayedLevel
    {
        get
        {
            if (lastPlayedLevel >= 0)
            {
                return lastPlayedLevel;
            }
            return Mathf.Min(LevelsCompleted, levels_.Length - 1);
        }
        set { lastPlayedLevel = value; }
    }

    /// <summary>
    /// 1 (the current progress colour) while the last played level is still to be won, else 0.
    /// </summary>
    internal int colourNumber
    {
        get { return levels_[LastPlayedLevel].levelAcheived ? 0 : 1; }
    }

    /// <summary>
    /// Gives each level its world and level number. Runs before the first load.
    /// </summary>
    internal void MStart(int world)
    {
        worldNum = world;
        for (int i = 0; i < levels_.Length; i++)
        {
            levels_[i].worldId = world;
            levels_[i].levelId = i;
        }
    }

    /// <summary>
    /// The first level is open once the world is; each later one once the level before it is done.
    /// </summary>
    internal bool LevelUnlocked(int level)
    {
        if (!WorldUnlocked)
        {
            return false;
        }
        return level == 0 || levels_[level - 1].levelAcheived;
    }

    internal LevelDream GetDream(int level)
    {
        if (_Dreams != null && _Dreams.DoesHaveDream(level))
        {
            return _Dreams.GetDream(level);
        }
        return null;
    }

    internal void UnlockWorld()
    {
        worldUnlocked = true;
        ES2.Save(worldUnlocked, WorldPath(worldNum, "WorldUnlocked"));
    }

    /// <summary>
    /// Adds each level's three star ranks to the table under starKeyGen(level, world).
    /// </summary>
    internal void SetStars(ref Dictionary<string, int[]> stars)
    {
        for (int i = 0; i < levels_.Length; i++)
        {
            stars[WorldManager.starKeyGen(i, worldNum)] = levels_[i].starValue.ToArray();
        }
    }

    /// <summary>
    /// Takes the online star ranks after a log in; a level with any rank counts as done.
    /// </summary>
    internal void LoggedInFromGame()
    {
        for (int i = 0; i < levels_.Length; i++)
        {
            int[] online = SaveOnlineDataControl.GetStarData(i, worldNum, levels_[i].starValue.ToArray());
            levels_[i].TakeStars(online);
        }
        if (LevelsCompleted > 0)
        {
            worldUnlocked = true;
        }
        SaveMethod();
    }

    internal void SaveMethod()
    {
        ES2.Save(worldUnlocked, WorldPath(worldNum, "WorldUnlocked"));
        for (int i = 0; i < levels_.Length; i++)
        {
            levels_[i].SaveMethod();
        }
    }

    /// <summary>
    /// A missing world file writes the defaults.
    /// </summary>
    internal void LoadMethod()
    {
        if (ES2.Exists(WorldFile(worldNum)))
        {
            worldUnlocked = ES2.Load<bool>(WorldPath(worldNum, "WorldUnlocked"));
            for (int i = 0; i < levels_.Length; i++)
            {
                levels_[i].LoadMethod();
            }
        }
        else
        {
            ResetValues();
            SaveMethod();
        }
    }

    internal void ResetSave()
    {
        ResetValues();
        ES2.Delete(WorldFile(worldNum));
    }

    private void ResetValues()
    {
        worldUnlocked = false;
        lastPlayedLevel = -1;
        for (int i = 0; i < levels_.Length; i++)
        {
            levels_[i].ResetValues();
        }
    }
}
