using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class StaticGameTools
{
    /// <summary>
    /// Shuffles the list in place (Fisher-Yates) with the engine's random numbers, so a seeded
    /// Random gives the same order again.
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // Range(int, int) excludes the max, so j runs from 0 to i.
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
