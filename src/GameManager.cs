/*
 * Combines a menu state (INMENU or INGAME) with a game state. Update drives Game.MUpdate only when
 * INGAME and PLAYING. PAUSING and UNPAUSING are passing states that Update turns into PAUSED or
 * PLAYING on the next INGAME frame, updating isPaused. MenuPauseGame sets MENUSTATE to INMENU, so
 * its PAUSING is not handled there; input stops through Game's input mode instead.
 */
using UnityEngine;

[RequireComponent(typeof(Game))]
public class GameManager : MonoBehaviour
{
    private Game _Game;

    public const int STARTING = 0;
    public const int PLAYING = 1;
    public const int PAUSING = 2;
    public const int PAUSED = 3;
    public const int UNPAUSING = 4;
    int GameState;

    /// <summary>
    /// Starts true and becomes false in Begin.
    /// </summary>
    bool isPaused = true;

    public const int INMENU = 0;
    public const int INGAME = 1;
    public int MENUSTATE = INGAME;

    

    int themNum;

    public GameObject bgDull;

    public SoundBehaviours _Sound;		
    public static bool PlaySounds   = true;
    public static bool PlaySoundEffects = true;
    /// <summary>
    /// Static count shared by all instances.
    /// </summary>
    internal static int NumberOfColours = 4;

    public bool IsPaused { get { return isPaused; } }

    private void Awake()
    {
        _Game = GetComponent<Game>();
    }

    public void SetGameState(int state)
    {
        GameState = state;
    }

    /// <summary>
    /// Called from Game.MStart and MContinue. It starts play immediately, without passing through
    /// UNPAUSING.
    /// </summary>
    public void Begin()
    {
        isPaused = false;
        GameState = PLAYING;
        MENUSTATE = INGAME;
    }

    public void MenuPauseGame()
    {
        MENUSTATE = INMENU;
        GameState = PAUSING;
        
        // Setting Game's input mode stops MUpdate from handling touches even though Update is no
        // longer in the INGAME branch.
        _Game.GameInputMode = Game.PAUSED;
    }

    public void MenuUnPauseGame()
    {
        MENUSTATE = INGAME;
        GameState = UNPAUSING;
        _Game.GameInputMode = Game.PLAYERINPUT;
    }

    public void ExitToMenu()
    {
    }

    

    void Update()
    {
        switch (MENUSTATE)
        {
            case INMENU:
                {
                    break;
                }
            case INGAME:
                {
                    switch (GameState)
                    {
                        case STARTING:
                            // Do before game starts
                            break;
                        case PLAYING:
                            // Routine Update Method
                            _Game.MUpdate();
                            break;
                        case PAUSING:
                            PauseGame();
                            GameState = PAUSED;
                            break;
                        case PAUSED:
                            break;
                        case UNPAUSING:
                            UnPauseGame();
                            GameState = PLAYING;
                            break;
                    }
                    break;
                }
        }

    }

    void PauseGame()
    {
        isPaused = true;
    }

    void UnPauseGame()
    {
        isPaused = false;
    }
}
