/*
 * Keeps a single persistent instance that copies its inspector debug settings into static fields
 * for other code to read. The first instance survives scene loads, and any later instance destroys
 * itself.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour
{
    public static DebugManager debugger;

    public int skipToWorld;
    public int skipToLevel;
    public bool shouldSkipToLevel;
    public int onlyUnlockToWorld;
    public int skipToWorldFromOnline;
    public int skipToLevelFromOnline;
    public bool shouldSkipToLevelFromOnline;
    public static bool ShouldSkipToLevel;
    static bool ShouldSkipToLevelHASSET;
    public static int SkipToLevel;
    public static int SkipToWorld;
    public static int OnlyUnlockToWorld;
    public static int SkipToWorldFromOnline;
    public static int SkipToLevelFromOnline;
    public static bool ShouldSkipToLevelFromOnline;

    public static bool Testing { get; internal set; }

    void Awake()
    {
        if(debugger == null)
        {
            DontDestroyOnLoad(gameObject);
            debugger = this;
            Go();
        }
        else if (debugger != this)
        {
            Destroy(gameObject);
        }
    }

    void Go()
    {
        // ShouldSkipToLevel is copied once per run. If a new instance copies again after the first
        // is gone, that field keeps its runtime value, while the other fields take the new
        // inspector values.
        if(!ShouldSkipToLevelHASSET)
        {
            ShouldSkipToLevelHASSET = true;
            ShouldSkipToLevel = shouldSkipToLevel;
        }
        SkipToLevel = skipToLevel;
        SkipToWorld = skipToWorld;
        OnlyUnlockToWorld = onlyUnlockToWorld;
        SkipToWorldFromOnline = skipToWorldFromOnline;
        SkipToLevelFromOnline = skipToLevelFromOnline;
        ShouldSkipToLevelFromOnline = shouldSkipToLevelFromOnline;
    }
}
