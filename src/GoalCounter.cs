/*
 * Drives one goal statue: a target count, an animator, a text label and an ice state. Completion
 * needs both colorComplete and iceComplete. UpdateGoalValue and ColourIceComplete each play the
 * completion sound only if the other condition already holds, so whichever finishes second plays
 * it. AutoWin, registered through MStart, forces both flags and schedules ActivateTutorialWin
 * after a delay. tutComplete stops it from firing again once that has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// RemainingGoal decides completion, while temptGoal only drives the visible number during the wobble
/// animation.
/// </summary>
public class GoalCounter : MonoBehaviour
{
    public Animator _AnimNew;
    public Text goalText;
    int remainingGoal;
    int temptGoal;

    public bool colorComplete;
    [SerializeField]
    ParticleSystem _icePS;

    internal bool isAciveInGame;

    [SerializeField]
    FlowerSpawnLogic _FlowerSpawnL;

    [SerializeField]
    PlaySoundChild _soundChild;

    public int RemainingGoal
    {
        get
        {
            return remainingGoal;
        }
        private set
        {
            this.remainingGoal = value;
        }
    }

    RoundManager _RM;

    /// <summary>
    /// Resets both the real and the displayed count to the same value and clears tutComplete. This
    /// is the point where a counter is armed for a new level.
    /// </summary>
    public void SetGoalValue(int value)
    {
        RemainingGoal = value;
        temptGoal = value;
        if (Game.IsPlayingTutorial)
        {
            goalText.gameObject.SetActive(false);
        }
        else
        {
            goalText.gameObject.SetActive(true);

        }
        tutComplete = false;
        goalText.text = RemainingGoal.ToString();
    }

    internal void UpdateGoalValue(int val)
    {
        // Inactive counters ignore every change, including the zero change ShowText sends.
        if (isAciveInGame)
        {
            RemainingGoal += val;

            // Fires every time the count is at or below zero. ShowText's UpdateGoalValue(0)
            // therefore reruns the completion animation for an already finished goal.
            if (RemainingGoal <= 0 && !Game.IsPlayingTutorial)
            {
                _AnimNew.SetTrigger("complete");
                _AnimNew.SetBool("isObj", false);
                colorComplete = true;
                // If ice is still present, the sound is left for ColourIceComplete to play when
                // the ice breaks.
                if (iceComplete)
                {
                    Invoke("PlayCompleteSound", 0.5f);
                }
            }
        }
    }

    private void PlayCompleteSound()
    {
        _soundChild.PlayClip();
    }

    /// <summary>
    /// Changes only the displayed temptGoal, not RemainingGoal. With temptGoal 2, two calls show
    /// "1" and then an empty label.
    /// </summary>
    internal void UpdateGoalValueWobble(int val = -1)
    {
        _FlowerSpawnL.SpawnOneFlower();
        // Cancelling first means rapid calls restart the 0.3-second wobble instead of letting an
        // earlier timer end it early.
        CancelInvoke("StopScoreWobble");

        _AnimNew.SetBool("scoreIncrease", true);
        Invoke("StopScoreWobble", 0.3f);
        temptGoal += val;
        if (temptGoal > 0)
        {
            goalText.text = temptGoal.ToString();
        }
        else
        {
            goalText.text = string.Empty;

        }
    }

    private void StopScoreWobble()
    {
        _AnimNew.SetBool("scoreIncrease", false);
    }

    internal void MStart(RoundManager rm)
    {
        _RM = rm;
        _RM.AddAutoWin(AutoWin);
    }

    // Use this for initialization
    void Start()
    {
        // Requires an EventTrigger component on the same object.
        EventTrigger trigger = GetComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((data) => { OnPointerDownDelegate((PointerEventData)data); });

        trigger.triggers.Add(entry);

    }

    public void OnPointerDownDelegate(PointerEventData data)
    {
        if (isAciveInGame)
        {
        }
    }

    internal void ColourIceComplete()
    {
        // Runs only on the first call while ice is present, so the particles and sound do not
        // repeat.
        if (!iceComplete)
        {
            _AnimNew.SetBool("inIce", false);

            iceComplete = true;
            _icePS.Play();
            if (colorComplete)
            {
                PlayCompleteSound();
            }
        }
    }

    internal bool iceComplete = true;

    void AutoWin(float time)
    {
        iceComplete = true;
        colorComplete = true;

        // RemainingGoal >= 0 holds for any non-negative count. The delay comes from the time value
        // the RoundManager passes in.
        if (isAciveInGame && iceComplete && RemainingGoal >= 0 && !tutComplete)
        {
            Invoke("ActivateTutorialWin", time);
        }
    }

    bool tutComplete;
    internal void ActivateTutorialWin()
    {
        tutComplete = true;

        PlayCompleteSound();
        _AnimNew.SetTrigger("complete");
        _AnimNew.SetBool("isObj", false);
    }

    internal void ShowText()
    {
        goalText.gameObject.SetActive(true);
        UpdateGoalValue(0);
    }
}
