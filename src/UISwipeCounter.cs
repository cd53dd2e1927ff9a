using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the moves left. Changes with a delay (bubble rewards, the shuffle) are counted in
/// waitingForSwipeCounter until they are applied, so the end checks can wait for them.
/// </summary>
public class UISwipeCounter : MonoBehaviour
{
    [SerializeField] private Text _CounterText;
    [SerializeField] private Animator _Anim;
    /// <summary>
    /// At this many moves or fewer the counter shows its low-moves warning.
    /// </summary>
    [SerializeField] private int lowMoves = 3;

    private int swipeCount;
    internal int waitingForSwipeCounter;

    internal int SwipeCount { get => swipeCount; }

    /// <summary>
    /// Starts a level's count. Updates still pending from the last attempt are dropped.
    /// </summary>
    internal void SetCounter(int count)
    {
        StopAllCoroutines();
        waitingForSwipeCounter = 0;
        swipeCount = count;
        _Anim.SetTrigger("Reset");
        ShowCount(false);
    }

    /// <summary>
    /// Adds value to the count, at once or after delay seconds. fromShuffle plays the shuffle's
    /// animation; while roundRewarding the count drains without the low-moves warning.
    /// </summary>
    internal void UpdateValue(int value, bool fromShuffle, float delay, bool roundRewarding)
    {
        if (delay > 0f)
        {
            waitingForSwipeCounter++;
            StartCoroutine(DelayedUpdate(value, fromShuffle, delay, roundRewarding));
        }
        else
        {
            ApplyValue(value, fromShuffle, roundRewarding);
        }
    }

    IEnumerator DelayedUpdate(int value, bool fromShuffle, float delay, bool roundRewarding)
    {
        yield return new WaitForSeconds(delay);
        ApplyValue(value, fromShuffle, roundRewarding);
        // A level reset may already have cleared the pending count.
        if (waitingForSwipeCounter > 0)
        {
            waitingForSwipeCounter--;
        }
    }

    private void ApplyValue(int value, bool fromShuffle, bool roundRewarding)
    {
        swipeCount += value;
        if (swipeCount < 0)
        {
            swipeCount = 0;
        }

        if (fromShuffle)
        {
            _Anim.SetTrigger("Shuffle");
        }
        else if (value > 0)
        {
            _Anim.SetTrigger("Add");
        }
        else if (value < 0)
        {
            _Anim.SetTrigger("Remove");
        }
        ShowCount(roundRewarding);
    }

    private void ShowCount(bool roundRewarding)
    {
        _CounterText.text = swipeCount.ToString();
        _Anim.SetInteger("moves", swipeCount);
        _Anim.SetBool("lowMoves", !roundRewarding && swipeCount <= lowMoves);
    }
}
