using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Leads the tutorial levels (world 0, levels 0 and 1) through their steps, one at a time: tap a
/// column so the cannon throws a seed into it, follow a swipe the hand and line draw, or swipe
/// freely. Game, ShapeSwipe, ShapeManager and XManager ask GetCurrentTutInput what the player may
/// do now. After the last step the tutorial ends through Game.EndTutorial: level 0 is won at once,
/// level 1 shows its goals and plays on as a normal level.
/// </summary>
public class TutorialHighlight : MonoBehaviour
{
    /// <summary>
    /// Tap: tap an empty cell in the step's column. Both: the highlighted swipe, which the guide
    /// shows and the player follows. User: any shape the player finds.
    /// </summary>
    public enum PlayerInput { Tap, User, Both }

    /// <summary>
    /// One step of a tutorial level, as the Inspector holds it.
    /// </summary>
    [System.Serializable]
    public class TutorialStep
    {
        public PlayerInput input = PlayerInput.Tap;
        /// <summary>Tap: the column to tap.</summary>
        public int tapColumn = -1;
        /// <summary>Both: the swipe's cell numbers (row * columns + column, row 0 at the bottom),
        /// in swipe order; the first is where the swipe must start.</summary>
        public List<int> swipeCells = new List<int>();
        /// <summary>Before the step: XManager.RuyaPreparingGrid fills the grid with seeds.</summary>
        public bool fillGridFirst;
        /// <summary>When the step's swipe is made: Goal.CompleteOne completes the goal of the
        /// swiped colour.</summary>
        public bool completesGoal;
    }

    [SerializeField] Game _Game;
    [SerializeField] XLineTut _LineTut;

    [SerializeField] List<TutorialStep> levelZeroSteps = new List<TutorialStep>();
    [SerializeField] List<TutorialStep> levelOneSteps = new List<TutorialStep>();

    [SerializeField] Color lineColour = Color.white;
    // Time for the seed thrown after a tap to reach its cell before the next step shows.
    [SerializeField] float seedLandTime = 1.5f;
    [SerializeField] float startDelay = 0.5f;
    [SerializeField] float endDelay = 0.5f;

    /// <summary>
    /// The column a tap must be in now; -1 while no tap is asked for.
    /// </summary>
    internal int currentTapColumn = -1;

    List<TutorialStep> steps;
    TutorialStep currentStep;
    bool stepDone;
    // The player pressed the highlighted swipe's first cell and has not let go yet.
    bool swipeStarted;

    XManager _XMan { get { return _Game._XManScript_; } }

    /// <summary>
    /// What the player may do now. Between steps it is Tap with no column and no cell to press, so
    /// nothing is allowed. In a highlighted swipe it is Tap until the first cell is pressed (Game
    /// asks CheckCellLocations), then Both while the swipe goes on.
    /// </summary>
    internal PlayerInput GetCurrentTutInput
    {
        get
        {
            if (currentStep == null)
            {
                return PlayerInput.Tap;
            }
            if (currentStep.input == PlayerInput.Both && !swipeStarted)
            {
                return PlayerInput.Tap;
            }
            return currentStep.input;
        }
    }

    /// <summary>
    /// Starts the tutorial of Game.tutorialLevel from its first step. Game waits for this before it
    /// lets input in; the steps then run on their own.
    /// </summary>
    internal IEnumerator MStart()
    {
        StopAllCoroutines();
        steps = _Game.tutorialLevel == 0 ? levelZeroSteps : levelOneSteps;
        ClearStep();
        HideGuide();
        yield return new WaitForSeconds(startDelay);
        StartCoroutine(RunSteps());
    }

    /// <summary>
    /// True when (row, col) is the first cell of the highlighted swipe still to be started; the
    /// swipe then counts as started, so the next cells are checked with SwipeContainsCell.
    /// </summary>
    internal bool CheckCellLocations(int row, int col)
    {
        if (currentStep == null || currentStep.input != PlayerInput.Both || swipeStarted || currentStep.swipeCells.Count == 0)
        {
            return false;
        }
        GridCell first = _XMan.GridCells[currentStep.swipeCells[0]];
        if (first.row == row && first.column == col)
        {
            swipeStarted = true;
            HideGuide();
            return true;
        }
        return false;
    }

    internal bool SwipeContainsCell(int cellNum)
    {
        return currentStep != null && currentStep.swipeCells.Contains(cellNum);
    }

    /// <summary>
    /// The cannon was fired into the tap column.
    /// </summary>
    internal void TappedComplete()
    {
        if (currentStep != null && currentStep.input == PlayerInput.Tap)
        {
            // No second tap counts while the seed flies.
            currentTapColumn = -1;
            currentStep = null;
            stepDone = true;
        }
    }

    /// <summary>
    /// A shape was made in a highlighted-swipe or free step.
    /// </summary>
    internal void SwipeComplete()
    {
        if (currentStep == null || currentStep.input == PlayerInput.Tap)
        {
            return;
        }
        TutorialStep step = currentStep;
        currentStep = null;
        stepDone = true;
        swipeStarted = false;
        HideGuide();
        if (step.completesGoal)
        {
            // XManager.ShapeFound has just set lastColour to this shape's colour.
            _Game._RM_._Goal.CompleteOne();
        }
    }

    /// <summary>
    /// completed: the last step is done; the heroine leaves her tutorial pose and Game ends the
    /// tutorial (level 0 wins, level 1 plays on). Not completed: the level ends or restarts during
    /// the tutorial; the steps stop and Game only leaves tutorial mode.
    /// </summary>
    internal IEnumerator EndTutorial(bool completed)
    {
        if (!completed)
        {
            // Game runs this one; the steps run on this object.
            StopAllCoroutines();
        }
        ClearStep();
        HideGuide();
        if (completed)
        {
            RuyaInGame ruya = _Game._RM_._Ruya[1] as RuyaInGame;
            if (ruya != null)
            {
                ruya.FinishedTutorial();
            }
            yield return new WaitForSeconds(endDelay);
            _Game.EndTutorial(true);
        }
        else
        {
            _Game.EndTutorial(false);
        }
    }

    IEnumerator RunSteps()
    {
        for (int i = 0; i < steps.Count; i++)
        {
            TutorialStep step = steps[i];
            if (step.fillGridFirst)
            {
                yield return _XMan.StartCoroutine(_XMan.RuyaPreparingGrid());
            }
            // The step shows once the grid takes input again (after the level start, a removal or
            // a shuffle).
            yield return new WaitUntil(() => _Game.GameInputMode == Game.PLAYERINPUT && _Game.RoundReady && !_XMan.Shuffling);

            stepDone = false;
            swipeStarted = false;
            currentStep = step;
            currentTapColumn = step.input == PlayerInput.Tap ? step.tapColumn : -1;
            if (step.input == PlayerInput.Tap)
            {
                ShowTap(step.tapColumn);
            }
            else if (step.input == PlayerInput.Both)
            {
                StartCoroutine(ShowSwipe(step));
            }

            yield return new WaitUntil(() => stepDone);
            HideGuide();

            if (step.input == PlayerInput.Tap)
            {
                yield return new WaitForSeconds(seedLandTime);
            }
            else
            {
                // The swiped seeds go and the ones above fall before the next step.
                yield return new WaitUntil(() => _Game.GameInputMode == Game.PLAYERINPUT);
            }
        }
        yield return StartCoroutine(EndTutorial(true));
    }

    /// <summary>
    /// The hand points at the cell the thrown seed would land in.
    /// </summary>
    void ShowTap(int column)
    {
        GridCell target = null;
        for (int i = 0; i < _XMan.FirstCells.Count; i++)
        {
            if (_XMan.FirstCells[i].column == column)
            {
                target = _XMan.FirstCells[i];
                break;
            }
        }
        if (target == null && column >= 0 && column < _XMan.numberOfColums)
        {
            target = _XMan.GetTopCell(column);
        }
        if (target == null)
        {
            Debug.Log("TutorialHighlight: no cell to tap in column " + column);
            return;
        }
        _LineTut._UITut.hand.position = target.background.position;
        _LineTut._UITut.hand.gameObject.SetActive(true);
    }

    /// <summary>
    /// Draws the swipe over and over, the hand leading the line from cell to cell, until the player
    /// presses its first cell. If they let go without the shape, it draws again.
    /// </summary>
    IEnumerator ShowSwipe(TutorialStep step)
    {
        if (step.swipeCells.Count == 0)
        {
            Debug.Log("TutorialHighlight: a highlighted swipe step has no cells");
            yield break;
        }
        while (currentStep == step)
        {
            if (swipeStarted)
            {
                HideGuide();
                yield return new WaitWhile(() => swipeStarted && currentStep == step);
                continue;
            }

            _LineTut.ResetLine();
            _LineTut._UITut.hand.gameObject.SetActive(true);
            _LineTut.StartLine(lineColour, CellPosition(step.swipeCells[0]));
            yield return new WaitForSeconds(0.3f);

            for (int i = 1; i < step.swipeCells.Count && Showing(step); i++)
            {
                _LineTut.canNextLine = false;
                _LineTut.Add_Segment(CellPosition(step.swipeCells[i]));
                yield return new WaitUntil(() => _LineTut.canNextLine || !Showing(step));
            }
            // The whole swipe stays on screen a moment before it is drawn again.
            float shown = 0f;
            while (shown < 0.8f && Showing(step))
            {
                shown += Time.deltaTime;
                yield return null;
            }
        }
    }

    bool Showing(TutorialStep step)
    {
        return currentStep == step && !swipeStarted;
    }

    Vector3 CellPosition(int cellNum)
    {
        return _XMan.GridCells[cellNum].background.position;
    }

    /// <summary>
    /// After LateUpdate the press is over for this frame: every Update, including ShapeSwipe's
    /// release check that completes the swipe, has run. A highlighted swipe let go of without its
    /// shape asks again for its first cell.
    /// </summary>
    private void LateUpdate()
    {
        if (swipeStarted && !Input.GetMouseButton(0))
        {
            swipeStarted = false;
        }
    }

    void ClearStep()
    {
        currentStep = null;
        stepDone = false;
        swipeStarted = false;
        currentTapColumn = -1;
    }

    void HideGuide()
    {
        _LineTut.ResetLine();
        _LineTut._UITut.hand.gameObject.SetActive(false);
    }
}
