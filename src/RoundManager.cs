/*
 * Runs one level from setup to its end. DefineFirstRounds stores the chosen level, builds the
 * compact list of enabled colours and keeps the completion callback. SetRoundValues then loads the
 * round's swipe count and colour targets into the counter and goal display. LevelComplete and
 * LevelFailed are coroutines: they set IsInEndProcess, stop the round, play the character
 * animations with fixed waits, reset state and finally call the completion callback. Analytics
 * custom events are sent at level start, win, failure, restart and tutorial end, and stars
 * reported through AddStar are saved on a win.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using System;

public class RoundManager : MonoBehaviour
{
    [SerializeField] private RoundManagerChecks _RMC;
    [SerializeField] internal Game _Game;
    [SerializeField] private XManager _XManScript;
    public SoundBehaviours _SM;
    /// <summary>
    /// Only read in this class; SetRoundValues and DelayedSetRoundValues use it to index
    /// chosenLevel.rounds.
    /// </summary>
    private int currentRound = 0;
    public RUYA[] _Ruya;
    [SerializeField] private Score _Score;
    /// <summary>
    /// Seconds added up by Update while _Game.RoundReady is true, cleared by RoundReset and sent
    /// with the analytics events.
    /// </summary>
    private float timeTaken = 0;

    /// <summary>
    /// Enabled colour slots in ascending order, built by DefineStats; with colours one and three
    /// enabled it holds {0, 2}.
    /// </summary>
    private int[] availableColours;

    /// <summary>
    /// True while an end-of-level coroutine runs; RoundManagerChecks reads it so a loss is not
    /// started twice.
    /// </summary>
    [SerializeField] private bool isInEndProcess;
    [SerializeField] private FlowerStarManager _FlowerStarManager;
    /// <summary>
    /// Star indices reported through AddStar; cleared by SetRoundValues and handed to LevelAcheived
    /// on a win.
    /// </summary>
    private List<int> collectedStars = new List<int>();
    internal LevelStat chosenLevel;
    /// <summary>
    /// Called at the end of LevelFailed and LevelComplete with (won, level id, went to menu).
    /// </summary>
    private Action<bool, int, bool> CompleteAction;
    public Goal _Goal;
    public bool IsInEndProcess { get => isInEndProcess; set => isInEndProcess = value; }
    public int[] AvailableColours { get => availableColours; }
    /// <summary>
    /// Run in order by EndTutorial, each one starting 0.36 s after the previous one.
    /// </summary>
    private List<Action<float>> winActions = new List<Action<float>>();
    private Action autoWin;

    /// <summary>
    /// World 0 level 0 follows Game.IsPlayingTutorial, world 0 level 1 is always a tutorial, and
    /// every other level is not. Reads chosenLevel, so it needs DefineFirstRounds to have run.
    /// </summary>
    internal bool tutorialMode { get{ return (WorldID == "0" && LevelID == "0") ? Game.IsPlayingTutorial : (WorldID == "0" && LevelID == "1")? true: false; } }
    internal bool FromRestart;
    public PlaySoundChild playSoundChildSFX;
    /// <summary>
    /// The index is into the compact list built by DefineStats, so it must be below
    /// AvailableColours.Length. The result is the colour's slot, 0 to 3.
    /// </summary>
    internal int GetColour(int index)
    {
        return availableColours[index];
    }

    public int CurrentRound { get => currentRound; }

    /// <summary>
    /// Registers this manager with the global game mode and gives AddStar to the flower-star
    /// manager, so the stars it reports end up in collectedStars.
    /// </summary>
    public void MStart()
    {
        GameControl.control._GMode._Rm = this;
        _FlowerStarManager.MStart(AddStar);
    }

    private void AddStar(int i)
    {
        collectedStars.Add(i);
    }
    void Start()
    {
        // EndTutorial becomes the Game's auto-win callback.
        _Game.SetAutoWin(EndTutorial);
    }

    public string LevelID { get => chosenLevel.levelId.ToString(); }
    public string WorldID { get => chosenLevel.worldId.ToString(); }

    /// <summary>
    /// Must run before any round setup, because SetRoundValues, the analytics and the Ruya calls
    /// all read chosenLevel; lvl is only read here.
    /// </summary>
    internal void DefineFirstRounds(ref LevelStat lvl, Action<bool, int, bool> _CompleteAction)
    {
        chosenLevel = lvl;
        DefineStats(lvl);
        CompleteAction = _CompleteAction;
    }

    /// <summary>
    /// First pass flags each enabled colour in a four-slot array and counts them; second pass
    /// copies the flagged indices into an array of that size. With only colours two and four
    /// enabled, hasCols is {0,1,0,1}, the count is 2 and the result is {1,3}. With no colours
    /// enabled the result is an empty array.
    /// </summary>
    private void DefineStats(LevelStatManager.LevelInfo levelInfo)
    {
        int[] hasCols = new int[4];
        int howManyCols = 0;
        if (levelInfo.hasColOne)
        {
            hasCols[0] = (1);
            howManyCols++;
        }
        if (levelInfo.hasColTwo)
        {
            hasCols[1] = (1);
            howManyCols++;
        }
        if (levelInfo.hasColThree)
        {
            hasCols[2] = (1);
            howManyCols++;
        }
        if (levelInfo.hasColFour)
        {
            hasCols[3] = (1);
            howManyCols++;
        }
        availableColours = new int[howManyCols];
        int nextSlot = 0;
        for (int i = 0; i < hasCols.Length; i++)
        {
            if (hasCols[i] == 1)
            {
                availableColours[nextSlot] = i;
                nextSlot++;
            }
        }
    }

    /// <summary>
    /// Appends, so registering the same action twice runs it twice.
    /// </summary>
    internal void AddAutoWin(Action<float> autoWin_)
    {
        winActions.Add(autoWin_);
    }

    

    /// <summary>
    /// Clears the stars, resets the shapes, sets the swipe counter from the round's defeat
    /// conditions and shows each colour's target from its win conditions. The ice flags always come
    /// from round 0, whatever currentRound is. Ends with the StartLevel analytics event.
    /// </summary>
    internal void SetRoundValues()
    {
        
        collectedStars.Clear();
        _XManScript._ShapeManager_.RoundReset();
        int swipeCount = ((LevelStatManager.DefeatConditions)chosenLevel.rounds[currentRound]).swipeCount;
        _RMC._SwipeCounter.SetCounter(swipeCount);
        _Goal.ObjShow(0, ((LevelStatManager.WinConditions)chosenLevel.rounds[currentRound]).colourTarget1, chosenLevel.hasColOne, ((LevelStatManager.GlassFeature)chosenLevel.rounds[0]).GetIsInIce(0));
        _Goal.ObjShow(3, ((LevelStatManager.WinConditions)chosenLevel.rounds[currentRound]).colourTarget4, chosenLevel.hasColFour, ((LevelStatManager.GlassFeature)chosenLevel.rounds[0]).GetIsInIce(3));
        _Goal.ObjShow(2, ((LevelStatManager.WinConditions)chosenLevel.rounds[currentRound]).colourTarget3, chosenLevel.hasColThree, ((LevelStatManager.GlassFeature)chosenLevel.rounds[0]).GetIsInIce(2));
        _Goal.ObjShow(1, ((LevelStatManager.WinConditions)chosenLevel.rounds[currentRound]).colourTarget2, chosenLevel.hasColTwo, ((LevelStatManager.GlassFeature)chosenLevel.rounds[0]).GetIsInIce(1));
        _Goal.ArrangeStatues();

        string eventName = "StartLevel";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add("level", chosenLevel.levelId);
        eventValues.Add("world", chosenLevel.worldId);
        eventValues.Add("level_iD", GetLevelID(chosenLevel.levelId, chosenLevel.worldId));
        Analytics.CustomEvent(eventName, eventValues);
    }

    /// <summary>
    /// Product of the one-based level and world: level 2 of world 1 gives 3 * 2 = 6. Level 0 of
    /// world 1 and level 1 of world 0 both give 2.
    /// </summary>
    private int GetLevelID(int l, int w)
    {
        return (l + 1) * (w + 1);
    }

    /// <summary>
    /// RoundManagerChecks passes its AutoWinRound here in its Start; EndTutorial calls it.
    /// </summary>
    internal void SetAutoWinRound(Action autoWinRound)
    {
        autoWin = autoWinRound;
    }

    /// <summary>
    /// Same setup as SetRoundValues, done 2 s later, without clearing stars or sending analytics;
    /// started by StartRoundReset.
    /// </summary>
    IEnumerator DelayedSetRoundValues()
    {
        yield return new WaitForSeconds(2);
        _XManScript._ShapeManager_.RoundReset();
        int swipeCount = ((LevelStatManager.DefeatConditions)chosenLevel.rounds[currentRound]).swipeCount;
        _RMC._SwipeCounter.SetCounter(swipeCount);
        _Goal.ObjShow(0, ((LevelStatManager.WinConditions)chosenLevel.rounds[currentRound]).colourTarget1, chosenLevel.hasColOne, ((LevelStatManager.GlassFeature)chosenLevel.rounds[0]).GetIsInIce(0));
        _Goal.ObjShow(3, ((LevelStatManager.WinConditions)chosenLevel.rounds[currentRound]).colourTarget4, chosenLevel.hasColFour, ((LevelStatManager.GlassFeature)chosenLevel.rounds[0]).GetIsInIce(3));
        _Goal.ObjShow(2, ((LevelStatManager.WinConditions)chosenLevel.rounds[currentRound]).colourTarget3, chosenLevel.hasColThree, ((LevelStatManager.GlassFeature)chosenLevel.rounds[0]).GetIsInIce(2));
        _Goal.ObjShow(1, ((LevelStatManager.WinConditions)chosenLevel.rounds[currentRound]).colourTarget2, chosenLevel.hasColTwo, ((LevelStatManager.GlassFeature)chosenLevel.rounds[0]).GetIsInIce(1));
        _Goal.ArrangeStatues();
    }

    /// <summary>
    /// autoWin must already be set, or the call throws. It sets the glass counters to their targets
    /// so that the CheckAchievedLevel at the end can pass. The win actions get delays of 0, 0.36,
    /// 0.72 s and so on.
    /// </summary>
    private void EndTutorial()
    {
        Debug.Log("End");
        autoWin();
        float startDelay = 0;
        for (int i = 0; i < winActions.Count; i ++)
        {
            winActions[i](startDelay);
            startDelay += .36f;
        }

        string eventName = "TutorialComplete";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add("level", chosenLevel.levelId);
        eventValues.Add("world", chosenLevel.worldId);
        eventValues.Add("timeTaken", timeTaken);
        eventValues.Add("level_iD", GetLevelID(chosenLevel.levelId, chosenLevel.worldId));
        Analytics.CustomEvent(eventName, eventValues);
        _RMC.CheckAchievedLevel();
    }

    /// <summary>
    /// Needs _Ruya[1] to be a RuyaInGame.
    /// </summary>
    internal void ShowTutorialRuya()
    {
        (_Ruya[1] as RuyaInGame).SetTutorial(chosenLevel.worldId, chosenLevel.levelId);
    }

    /// <summary>
    /// -1 starts both characters, 0 or 1 starts only that one, and any other value does nothing.
    /// </summary>
    internal void ReadyRuya(int ruya = -1)
    {
        if(ruya == -1)
        {
            _Ruya[0].StartInGame(chosenLevel.worldId, chosenLevel.levelId);
            _Ruya[1].StartInGame(chosenLevel.worldId, chosenLevel.levelId);
        }
        else
        {
            if(ruya == 0) { _Ruya[0].StartInGame(chosenLevel.worldId, chosenLevel.levelId); }
            else if (ruya == 1) { _Ruya[1].StartInGame(chosenLevel.worldId, chosenLevel.levelId); }
        }
    }

    private void UpdateGoalText()
    {
        for (int colour = 0; colour < 4; colour++)
            _Goal.UpdateGoalText(colour);     
    }

    /// <summary>
    /// Starts a loss that records analytics and does not go to the menu.
    /// </summary>
    public void AutoLoseRound()
    {
        StartCoroutine(LevelFailed());
    }

    private void SetRuyaWin(int ruyai = 0)
    {
        _Ruya[ruyai].Won();
    }

    /// <summary>
    /// With menu true the character goes to the menu instead of playing its loss.
    /// </summary>
    private void RemoveRuya(bool menu = false, int ruyai = 0)
    {
        if (!menu)
            _Ruya[ruyai].Lost();
        else
            _Ruya[ruyai].ToMenu();
    }

    void Update()
    {
        if (_Game.RoundReady)
            timeTaken += Time.deltaTime;
    }

    /// <summary>
    /// The win event carries time, shuffles and swipes. The failure event also sends the remaining
    /// goals per colour and the bubbles left, counted as to-pop minus popped.
    /// </summary>
    void SaveAnalytics(bool win)
    {
        if (win)
        {
            string eventName = "LevelWin";
            Dictionary<string, object> eventValues = new Dictionary<string, object>();
            eventValues.Add("level", chosenLevel.levelId);
            eventValues.Add("world", chosenLevel.worldId);
            eventValues.Add("level_iD", GetLevelID(chosenLevel.levelId, chosenLevel.worldId));
            eventValues.Add("time-taken", timeTaken);
            eventValues.Add("shuffles", _XManScript.NumberOfShuffles);
            eventValues.Add("NumberOfSwipes", _XManScript.NumberOfSwipes);
            Analytics.CustomEvent(eventName, eventValues);
        }
        else
        {
            string eventName = "LevelFailed";
            Dictionary<string, object> eventValues = new Dictionary<string, object>();
            eventValues.Add("level", chosenLevel.levelId);
            eventValues.Add("world", chosenLevel.worldId);
            eventValues.Add("level_iD", GetLevelID(chosenLevel.levelId, chosenLevel.worldId));
            eventValues.Add("time-taken", timeTaken);
            eventValues.Add("col-one", _Goal.GetRemainingGoals(0));
            eventValues.Add("col-two", _Goal.GetRemainingGoals(1));
            eventValues.Add("col-three", _Goal.GetRemainingGoals(2));
            eventValues.Add("col-four", _Goal.GetRemainingGoals(3));
            eventValues.Add("shuffles", _XManScript.NumberOfShuffles);
            eventValues.Add("NumberOfBubblesLeft", _RMC.NumberOfBubblesToPop - _RMC.NumberOfBubblesPopped);
            eventValues.Add("NumberOfSwipes", _XManScript.NumberOfSwipes);
            Analytics.CustomEvent(eventName, eventValues);
        }
        
    }

    internal void StartLevel()
    {
        _Game.GameInputMode = Game.NEWROUNDPROCESS;
        GameControl.control._GMode.PassLevel();
    }

    /// <summary>
    /// Flags the end process and stops the round before the Game's restart sequence runs. It then
    /// resets score, round state and statues, waits 0.1 s, clears the flag and begins a new game.
    /// </summary>
    internal IEnumerator MenuRestartLevel()
    {
        IsInEndProcess = true;
        _Game.RoundReady = false;
        FromRestart = true;
        string eventName = "RestartLevel";
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add("level", chosenLevel.levelId);
        eventValues.Add("world", chosenLevel.worldId);
        eventValues.Add("level_iD", GetLevelID(chosenLevel.levelId, chosenLevel.worldId));
        Analytics.CustomEvent(eventName, eventValues);
        yield return StartCoroutine(_Game.EndProcessRestart());
        _Score.LevelReset();
        RoundReset();
        ResetStatues();
        yield return new WaitForSeconds(0.1f);
        IsInEndProcess = false;
        GameControl.control._GMode.BeginGame();
        yield return null;
    }

    /// <summary>
    /// Ruya 1 is removed before Ruya 0, and the gap between them is a tenth of the time
    /// Score.LevelFailed reports, so 5 gives 0.5 s. Sound 18 plays only when not going to the menu.
    /// BackToMainMenu calls this with (false, true).
    /// </summary>
    internal IEnumerator LevelFailed(bool saveAnalytics = true, bool menu = false)
    {
        IsInEndProcess = true;
        _Game.RoundReady = false;
        if(saveAnalytics)
            SaveAnalytics(false);
        float timeToWait = 0;
        _Score.LevelFailed(ref timeToWait);
        yield return StartCoroutine(_Game.EndProcess(false));
        ResetStatues();
        yield return new WaitForSeconds(.2f);
        RemoveRuya(menu, 1);
        yield return new WaitForSeconds((timeToWait * 0.1f));
        RemoveRuya(menu, 0);
        yield return new WaitForSeconds(.5f);
        RoundReset();
        if(!menu)
        {
            yield return new WaitForSeconds(.1f);
            playSoundChildSFX.PlayClip(18);
        }
        CompleteAction(false, chosenLevel.levelId, menu);
        IsInEndProcess = false;
        yield return null;
    }

    /// <summary>
    /// The reward animation plays with the remaining swipes only when worldId &gt; 0 or levelId
    /// &gt; 1; levels 0 and 1 of world 0 just wait 1 s. Needs _Ruya[0] to be a RuyaInWorld. Flowers
    /// are shown a frame after the statues reset, and the stars are saved before RoundReset runs.
    /// </summary>
    internal IEnumerator LevelComplete(bool saveAnalytics)
    {
        IsInEndProcess = true;
        
        if(saveAnalytics)
            SaveAnalytics(true);
        _Game.RoundReady = false;
        _Game.GameInputMode = Game.NEWROUNDPROCESS;
        _Ruya[1]._Anim.SetBool("rewardSequence", true);
        if(chosenLevel.levelId>1 || chosenLevel.worldId>0)
            yield return StartCoroutine(_XManScript.DoRoundReward(_RMC.swipeCount));
        else
            yield return new WaitForSeconds(1);
        yield return StartCoroutine(_Game.EndProcess(true));
        ResetStatues();
        yield return new WaitForEndOfFrame();
        (_Ruya[0] as RuyaInWorld).WinPrepareFlowers();
        yield return new WaitForSeconds(.2f);
        SetRuyaWin(1);
        yield return new WaitForSeconds(.3f);
        _Ruya[1]._Anim.SetBool("rewardSequence", false);
        (_Ruya[0] as RuyaInWorld).Flower_Display();
        SetRuyaWin(0);
        SaveCompletedLevel();
        yield return new WaitForSeconds(.3f);
        RoundReset();
        CompleteAction(true, chosenLevel.levelId, false);
        IsInEndProcess = false;  
    }

    private void SaveCompletedLevel()
    {
        chosenLevel.LevelAcheived(collectedStars);
        chosenLevel.SaveMethod();
    }

    /// <summary>
    /// The goal reset is skipped while _Game.EndProcessing is true.
    /// </summary>
    private void ResetStatues()
    {
        _RMC.ResetLevelStats();
        if (!_Game.EndProcessing)
            _Goal.ResetLevel(0f);
    }

    /// <summary>
    /// StopAllCoroutines cancels any end sequence or pending delayed setup on this component, so
    /// only one DelayedSetRoundValues is pending. RoundReset runs at once, and the round values
    /// follow 2 s later.
    /// </summary>
    internal void StartRoundReset()
    {
        StopAllCoroutines();
        _Game.GameInputMode = Game.NEWROUNDPROCESS;
        GameControl.control._GMode.PassLevel();
        _Game.RoundReady = false;
        StartCoroutine(DelayedSetRoundValues());
        RoundReset();
    }

    /// <summary>
    /// Clears flower stars, shapes, score and the timer, but not collectedStars.
    /// </summary>
    private void RoundReset()
    {
        _FlowerStarManager.ResetLevel();
        _XManScript._ShapeManager_.RoundReset();
        _Score.LevelReset();
        timeTaken = 0;
    }

    internal void BackToMainMenu()
    {
        StartCoroutine(LevelFailed(false, true));
    }
}
