/*
 * Keeps per-level progress counters (bubbles popped, glass broken overall and per colour, swipes)
 * and decides when the level is won or lost by starting RoundManager's LevelComplete or
 * LevelFailed coroutines. Each swipe lowers the counter. Once one or fewer swipes remain, a
 * coroutine waits for the score and counter to settle before checking for a loss. Targets come
 * from round 0 of the level that RoundManager holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoundManagerChecks : MonoBehaviour
{
    [SerializeField] private RoundManager _RM;

    internal int NUmberOfShapeMade;
    internal int NumberOfBubblesPopped;
    internal int NumberOfGlassBrocken;
    [SerializeField] internal UISwipeCounter _SwipeCounter;
    private int totalSwipes;

    internal int[] numberOfGlassBrockenByCol = new int[4];
    internal int swipeCount { get => _SwipeCounter.SwipeCount; }
    internal LevelStat chosenLevel { get => _RM.chosenLevel; }
    internal LevelStat.difficulty Difficulty { get => chosenLevel.Difficulty; }
    private int TotalStartingSwipes { get => chosenLevel.rounds[0].swipeCount; }

    /// <summary>
    /// Worked example: 10 bubbles to pop and 20 starting swipes give 50.
    /// </summary>
    public int MaxMoves { get => (NumberOfBubblesToPop * 3) +TotalStartingSwipes; }
    public int NumberOfBubblesToPop { get => chosenLevel.rounds[0].numberOfBubblesToPop; }
    public int NumberOfGlassToBreak { get => chosenLevel.rounds[0].numberOfGlass; }
    public int GetNumberOfGlassToBreakPerCol(int col) { return chosenLevel.rounds[0].numberOfGlassPerColours[col]; }
    public void UpdateShapesMadeText(int shapesMade)
    {
        NUmberOfShapeMade += shapesMade;
    }

    /// <summary>
    /// Needs the goals complete, no tutorial playing and enough glass broken. On success it also
    /// sets IsInEndProcess as a side effect.
    /// </summary>
    private bool acheivedLevel()
    {
        if (_RM._Goal.isComplete() && !Game.IsPlayingTutorial && (NumberOfGlassToBreak - NumberOfGlassBrocken) <= 0)
        {
            _RM.IsInEndProcess = true;
            return true;
        }
        return false;
    }

    internal void RemoveBubble()
    {
        NumberOfBubblesPopped++;
    }

    internal void ShapeSwiped()
    {
        totalSwipes++;
        _SwipeCounter.UpdateValue(-1, false, 0, _RM._Game._XManScript_.roundRewarding);
        CheckShapeCount();
    }

    /// <summary>
    /// Tells the goal the colour's ice is done once that colour's count reaches its target; every
    /// further glass of that colour tells it again.
    /// </summary>
    internal void RemoveGlass(int col)
    {
        NumberOfGlassBrocken++;
        numberOfGlassBrockenByCol[col]++;
        if ((GetNumberOfGlassToBreakPerCol(col) - numberOfGlassBrockenByCol[col]) <= 0)
        {
            _RM._Goal.ColourIceComplete(col);
        }
    }

    /// <summary>
    /// Waits a frame, then until the score is ready and no counter updates are pending, before the
    /// loss check.
    /// </summary>
    IEnumerator ShapeCountComplete(float time = 0)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitUntil(()=>Score.ReadyToCheckScore);
        yield return new WaitWhile(()=> _SwipeCounter.waitingForSwipeCounter > 0);
        // Several checks can be waiting at once (the last swipe, a shuffle): only the first starts the loss.
        if (!_RM.IsInEndProcess && !acheivedLevel() && swipeCount<=0 && !_RM.tutorialMode)
            _RM.StartCoroutine(_RM.LevelFailed());
        yield return null;
    }

    internal void CheckAchievedLevel(bool saveAnalytics = true)
    {
        if (acheivedLevel())
            _RM.StartCoroutine(_RM.LevelComplete(saveAnalytics));
    }

    /// <summary>
    /// Clears glass counts and pending counter updates; bubbles popped and shapes made are left as
    /// they are.
    /// </summary>
    internal void ResetLevelStats()
    {
        NumberOfGlassBrocken = 0;
        _SwipeCounter.waitingForSwipeCounter = 0;
        for (int i = 0; i < numberOfGlassBrockenByCol.Length; i++)
            numberOfGlassBrockenByCol[i] = 0;
    }

    /// <summary>
    /// Sets every counter to its target so the glass condition in acheivedLevel holds.
    /// </summary>
    private void AutoWinRound()
    {
        NumberOfBubblesPopped = NumberOfBubblesToPop;
        NumberOfGlassBrocken = NumberOfGlassToBreak;
        for (int i = 0; i < numberOfGlassBrockenByCol.Length; i++)
            numberOfGlassBrockenByCol[i] = GetNumberOfGlassToBreakPerCol(i);
    }

    private void Start()
    {
        _RM.SetAutoWinRound(AutoWinRound);
    }

    /// <summary>
    /// Starts the delayed loss check once at most one swipe remains and the level is not already
    /// won.
    /// </summary>
    internal void CheckShapeCount()
    {
        if (swipeCount <= 1 && !acheivedLevel())
            StartCoroutine(ShapeCountComplete(1.5f));
    }
}
