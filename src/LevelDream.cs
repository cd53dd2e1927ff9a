using UnityEngine;

/// <summary>
/// A dream that belongs to one level: played at the level's start or after it is won, and watched
/// again from the level button's dream icon.
/// </summary>
[System.Serializable]
public class LevelDream
{
    public DreamLevelNumber level;
    public bool playAtStart;
    public DreamNumber dreamNumber;
    /// <summary>
    /// Seconds the dream shows.
    /// </summary>
    public float dreamTime;
    /// <summary>
    /// Where the icon sits around the level button, in degrees clockwise.
    /// </summary>
    public float angle;
    public Sprite dreamButtonIcon;
}
