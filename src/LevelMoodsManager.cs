using System.Collections;
using UnityEngine;

/// <summary>
/// The mood behind the map: which world's scene shows, whether it is purchased and unlocked, how far
/// its levels have come, and the world's ambience.
/// </summary>
public class LevelMoodsManager : MonoBehaviour
{
    [SerializeField]
    private Animator _Anim;

    /// <summary>
    /// Plays the ambience; one clip id a world.
    /// </summary>
    [SerializeField]
    private PlaySoundChild _Ambience;

    [SerializeField]
    private int[] worldAmbienceClips = new int[8];

    /// <summary>
    /// Seconds the change from one world's mood to another takes.
    /// </summary>
    [SerializeField]
    private float worldChangeTime = 0.5f;

    private int currentWorld;
    private bool currentPurchased;
    private bool[] unlockedWorlds = new bool[8];

    /// <summary>
    /// True while OpenWorld changes the mood; the map ignores world clicks meanwhile.
    /// </summary>
    internal bool worldStateChanging { get; private set; }

    internal void MStart()
    {
        currentWorld = -1;
        worldStateChanging = false;
    }

    /// <summary>
    /// Shows the world's mood. From the start it is set at once; another world fades over
    /// worldChangeTime and its ambience starts.
    /// </summary>
    internal IEnumerator OpenWorld(int world, bool fromStart, bool purchased, bool unlocked)
    {
        worldStateChanging = true;
        bool changed = world != currentWorld;
        currentWorld = world;
        currentPurchased = purchased;

        _Anim.SetInteger("world", world);
        _Anim.SetBool("purchased", purchased);
        _Anim.SetBool("unlocked", unlocked);
        if (changed && !fromStart)
        {
            _Anim.SetTrigger("ChangeWorld");
            yield return new WaitForSeconds(worldChangeTime);
        }
        if (changed)
        {
            PlayWorldSound();
        }
        worldStateChanging = false;
    }

    /// <summary>
    /// unlocked holds each world's state. A just made purchase plays its change once; the flag is
    /// then spent.
    /// </summary>
    internal void SetPuchasedWorlds(bool[] unlocked, ref bool justPurchased)
    {
        unlockedWorlds = unlocked;
        if (currentWorld >= 0)
        {
            _Anim.SetBool("unlocked", unlockedWorlds[currentWorld]);
        }
        if (justPurchased)
        {
            currentPurchased = true;
            _Anim.SetBool("purchased", true);
            _Anim.SetTrigger("Purchased");
            justPurchased = false;
        }
    }

    /// <summary>
    /// progress is the world's levels done, 0 to 8.
    /// </summary>
    internal void SetWorldLevelProgress(int progress, int world)
    {
        _Anim.SetInteger("world", world);
        _Anim.SetInteger("levelProgress", progress);
    }

    /// <summary>
    /// A level begins: the mood steps back behind the grid.
    /// </summary>
    internal void LevelBegin()
    {
        _Anim.SetTrigger("LevelBegin");
    }

    /// <summary>
    /// The current world's ambience; an unpurchased world's plays muffled.
    /// </summary>
    internal void PlayWorldSound()
    {
        if (currentWorld < 0)
        {
            return;
        }
        _Ambience.PlayAMBClip(worldAmbienceClips[currentWorld], currentPurchased);
    }
}
