/*
 * Holds save settings and decides whether the chosen level plays a tutorial. Awake sets the static
 * control, runs ES2.Init only when it is not yet initialised, and caches the GameMode on the same
 * object, which PlayTutorial reads.
 */
using UnityEngine;

public class GameControl : MonoBehaviour
{
    public static GameControl control;
    
    public static string currentDir = "SaveGame/01/";
    public static string password = "YOUR_SAVE_PASSWORD";
    public bool deletePlayerProgress;
    public bool skipTutorial;
    internal GameMode _GMode;
   
    /// <summary>
    /// True only for level IDs 0, 1 and 4, and false when no level is selected.
    /// </summary>
    public bool PlayTutorial
    {
        get
        {
            if (_GMode.SelectedLevel != null)
            {
                bool result;
                if (_GMode.SelectedLevel.levelId == 0 || _GMode.SelectedLevel.levelId == 1 || _GMode.SelectedLevel.levelId == 4)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
            return false;
        }
    }

    private void Awake()
    {
        control = this;
        if (!ES2.initialised)
        {
            ES2.Init();
        }
        _GMode = GetComponent<GameMode>();
    }
}
