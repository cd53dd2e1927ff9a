/*
 * Stores the level chosen for play and its completion callback. SetLevelForGame records both.
 * PassLevel hands them to the round manager, or hands over the template level with a logging
 * callback when activateTestLevel is set. BeginGame starts Game through MStart the first time and
 * through MContinue after that.
 */
using UnityEngine;

public class GameMode : MonoBehaviour
{
    public LevelStat templateLevel;
    public LevelMoodsManager _levelMoodsManager;
    public Transform levelParent;
    LevelStat chosenLevel;

    
    public enum GameType
    {
        NormalRounds, DailyChallenges
    }

    [SerializeField]
    Game _Game;

    System.Action<bool, int, bool> CompleteAction;

    public bool activateTestLevel;
    public RoundManager _Rm;

    bool gameStarted;

    internal int levelPlayed;

    internal LevelStat SelectedLevel
    {
        get
        {
            // With the test flag set, the template level replaces the chosen one everywhere
            // SelectedLevel is read, including GameControl.PlayTutorial.
            if (activateTestLevel)
            {
                return templateLevel;
            }
            else
            {
                return chosenLevel;
            }
        }
    }

    internal GameType _GameType { get; private set; }

    void TestComplete (bool win, int lvlNum, bool menu)
    {
        Debug.Log("TestComplete");
    }

    public void PassLevel ()
    {
        
        if (!activateTestLevel)
        {
            // Passed by reference, so DefineFirstRounds may replace the stored chosenLevel.
            _Rm.DefineFirstRounds(ref chosenLevel, CompleteAction);
        }
        else
        {
            CompleteAction = TestComplete;

            _Rm.DefineFirstRounds(ref templateLevel, CompleteAction);
        }
    }    

    public void SetLevelForGame (ref LevelStat lvl, System.Action<bool, int, bool> Complete_Action)
    {
        chosenLevel = lvl;
        CompleteAction = Complete_Action;
    }

    public void BeginGame ()
    {
        // gameStarted is never reset here, so MStart runs once per GameMode instance.
        if (!gameStarted)
        {
            _Game.MStart();
            gameStarted = true;
        }
        else
        {
            _Game.MContinue();
        }
        
        
    }
}
