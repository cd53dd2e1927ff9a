using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level: its data as the Inspector holds it and the player's progress, which is saved with
/// ES2 in the world's file under GameControl.currentDir.
/// </summary>
[Serializable]
public class LevelStat : LevelStatManager.LevelInfo
{
    public enum difficulty
    {
        Easy,
        Medium,
        Hard
    }

    public int levelId;
    public int worldId;
    public LevelStatManager.Round[] rounds = new LevelStatManager.Round[] { new LevelStatManager.Round() };
    public difficulty Difficulty;

    [NonSerialized]
    public bool levelAcheived;
    [NonSerialized]
    public int numberOfStarsAchieved;
    /// <summary>
    /// One rank a star slot: -1 no star, else the colour (0 to 3) of the seed that carried it.
    /// </summary>
    [NonSerialized]
    public List<int> starValue = NoStars();

    private static List<int> NoStars()
    {
        return new List<int> { -1, -1, -1 };
    }

    private string Path(string tag)
    {
        return LevelStatManager.WorldPath(worldId, "Level" + levelId.ToString() + tag);
    }

    /// <summary>
    /// A win: the stars collected this play fill the first slots, and each slot keeps its best.
    /// </summary>
    internal void LevelAcheived(List<int> collectedStars)
    {
        levelAcheived = true;
        for (int slot = 0; slot < starValue.Count && slot < collectedStars.Count; slot++)
        {
            if (collectedStars[slot] > starValue[slot])
            {
                starValue[slot] = collectedStars[slot];
            }
        }
        CountStars();
    }

    /// <summary>
    /// Merges ranks from elsewhere (the online save), keeping the best per slot. Stars are only
    /// saved on a win, so a level with any is done.
    /// </summary>
    internal void TakeStars(int[] ranks)
    {
        for (int slot = 0; slot < starValue.Count && slot < ranks.Length; slot++)
        {
            if (ranks[slot] > starValue[slot])
            {
                starValue[slot] = ranks[slot];
            }
            if (starValue[slot] >= 0)
            {
                levelAcheived = true;
            }
        }
        CountStars();
    }

    private void CountStars()
    {
        numberOfStarsAchieved = 0;
        for (int slot = 0; slot < starValue.Count; slot++)
        {
            if (starValue[slot] >= 0)
            {
                numberOfStarsAchieved++;
            }
        }
    }

    internal void SaveMethod()
    {
        ES2.Save(levelAcheived, Path("Acheived"));
        ES2.Save(numberOfStarsAchieved, Path("Stars"));
        ES2.Save(starValue, Path("StarValue"));
    }

    internal void LoadMethod()
    {
        levelAcheived = ES2.Load<bool>(Path("Acheived"));
        numberOfStarsAchieved = ES2.Load<int>(Path("Stars"));
        starValue = ES2.Load<List<int>>(Path("StarValue"));
    }

    internal void ResetValues()
    {
        levelAcheived = false;
        numberOfStarsAchieved = 0;
        starValue = NoStars();
    }
}
