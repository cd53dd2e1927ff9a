/*
 * Coordinates a set of goal statues, each a GoalCounter in _Goals whose array index is the colour
 * number that callers pass in. ObjShow configures one statue's animator flags and target for a new
 * level. UpdateGoalText, ColourIceComplete and CompleteOne then advance statues during play.
 * isComplete reads the isAciveInGame, colorComplete and RemainingGoal values those calls leave on
 * each counter to decide whether the level is won. ArrangeStatues hooks every counter's auto-win
 * callback into the RoundManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Goal : MonoBehaviour
{
    [SerializeField]
    internal GoalCounter[] _Goals;

    /// <summary>
    /// Sized for four entries regardless of _Goals.Length, and filled once in Awake from each
    /// counter's RectTransform.
    /// </summary>
    private Vector3[] OriginalStatueLocs;

    [SerializeField]
    XManager _Xman;

    [SerializeField]
    RoundManager rm;

    private void Awake()
    {
        // On game start, we need to strore the original positions of the statue and thier parents. 
        OriginalStatueLocs = new Vector3[4];
        for (int i = 0; i < _Goals.Length; i++)
        {
            OriginalStatueLocs[i] = _Goals[i].gameObject.GetComponent<RectTransform>().localPosition;
        }
    }

    /// <summary>
    /// Indexed by colour number, and goalNum must be within _Goals.
    /// </summary>
    internal int GetRemainingGoals(int goalNum)
    {
        // RemainingGoal counts down as goals are met, so this is the number still needed, not the
        // level's starting target.
        return _Goals[goalNum].RemainingGoal;
    }

    public void ArrangeStatues()
    {
        // Passing rm lets each counter register its own AutoWin callback with the round manager.
        for (int i = 0; i < _Goals.Length; ++i)
        {
            _Goals[i].MStart(rm);
        }
    }

    public void ResetLevel(float waitingTime = 0)
    {
        StartCoroutine(DelayHideStatues(waitingTime));
    }

    /// <summary>
    /// Only statues marked active get the "exit" trigger, so statues that were never shown are not
    /// animated out.
    /// </summary>
    IEnumerator DelayHideStatues(float waitingTime = 0)
    {
        yield return new WaitForSeconds(waitingTime);

        for (int i = 0; i < _Goals.Length; ++i)
        {
            if (_Goals[i].isAciveInGame)
            {
                _Goals[i]._AnimNew.SetTrigger("exit");
            }
        }
    }


    /// <summary>
    /// Cleared first so flags and triggers left over from a previous level cannot replay.
    /// </summary>
    internal void ObjShow(int goalNum, int goalMax, bool throwsCol, bool inIce)
    {
        _Goals[goalNum]._AnimNew.SetBool("inIce", false);
        _Goals[goalNum]._AnimNew.SetBool("isObj", false);
        _Goals[goalNum]._AnimNew.ResetTrigger("complete");
        _Goals[goalNum]._AnimNew.ResetTrigger("intro");

        _Goals[goalNum].goalText.text = string.Empty;
        _Goals[goalNum].iceComplete = !inIce;
        // A goal with neither a colour target nor ice is made inactive and marked colour-complete,
        // so isComplete counts it without any play.
        if (throwsCol || inIce)
        {
            _Goals[goalNum].isAciveInGame = true;
            _Goals[goalNum].iceComplete = !inIce;

            // A positive goalMax shows the statue with a counter. Zero or less shows it with no
            // number and already colour-complete, so only its ice remains to clear.
            if (goalMax > 0)
            {
                _Goals[goalNum].colorComplete = false;
                _Goals[goalNum]._AnimNew.SetBool("inIce", inIce);
                _Goals[goalNum]._AnimNew.SetBool("isObj", true);
                _Goals[goalNum]._AnimNew.SetTrigger("intro");
                _Goals[goalNum].SetGoalValue(goalMax);
            }
            else
            {
                _Goals[goalNum].colorComplete = true;
                _Goals[goalNum]._AnimNew.SetBool("inIce", inIce);
                _Goals[goalNum]._AnimNew.SetBool("isObj", false);
                _Goals[goalNum]._AnimNew.SetTrigger("intro");

                _Goals[goalNum].goalText.text = string.Empty;
            }
        }
        else
        {
            _Goals[goalNum].colorComplete = true;
            _Goals[goalNum].isAciveInGame = false;
        }
    }

    internal void UpdateGoalText(int goalNum)
    {
        // Decrements by one only while the count is positive, so this path never takes
        // RemainingGoal below zero. UpdateGoalValue also ignores inactive counters.
        if (_Goals[goalNum].RemainingGoal > 0)
            _Goals[goalNum].UpdateGoalValue(-1);
    }

    internal void ColourIceComplete(int col)
    {
        _Goals[col].ColourIceComplete();
    }

    internal bool isComplete()
    {
        // Inactive goals count as done. Active ones count when their remaining number reaches zero
        // or colorComplete is set.
        int completeCount = 0;
        for (int i = 0; i < _Goals.Length; ++i)
        {
            if (!_Goals[i].isAciveInGame)
            {
                completeCount++;
            }
            else
            {
                if (_Goals[i].RemainingGoal <= 0 || _Goals[i].colorComplete)
                {
                    completeCount++;
                }
            }
        }
        // True only when exactly four goals count as done and no tutorial is running. During a
        // tutorial this never reports completion.
        if (completeCount == 4 && !Game.IsPlayingTutorial)
        {
            return true;
        }

        return false;
    }
    internal void OpenEyes(int colourX)
    {


        // Inactive statues keep their eyes unchanged.
        if (_Goals[colourX].isAciveInGame)
            _Goals[colourX]._AnimNew.SetBool("eyesOpen", true);


    }

    internal void CloseEyes()
    {
        for (int i = 0; i < _Goals.Length; ++i)
        {
            if (_Goals[i].isAciveInGame)
                _Goals[i]._AnimNew.SetBool("eyesOpen", false);
        }
    }
    internal void ShowText()
    {
        for (int i = 0; i < _Goals.Length; ++i)
        {
            _Goals[i].ShowText();
        }
    }

    internal void CompleteOne()
    {
        // Finds the counter whose index equals XManager.lastColour. If lastColour is outside the
        // array, nothing happens.
        for (int i = 0; i < _Goals.Length; i++)
        {
            if (i == XManager.lastColour)
            {
                _Goals[i].ActivateTutorialWin();
                break;
            }
        }
    }
}
