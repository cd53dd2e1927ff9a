using UnityEngine;

/// <summary>
/// Turns the game's feedback moments into vibrations on the device through IntenseVibration.
/// </summary>
public class VibrateManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake is the one used.
    /// </summary>
    public static VibrateManager _VM;

    [SerializeField] long swapTime = 15;
    [SerializeField] long swipeCorrectTime = 25;
    // A swiped or bonus shape buzzes once for each seed it takes, with a pause between buzzes.
    [SerializeField] long seedPulseTime = 30;
    [SerializeField] long bonusPulseTime = 20;
    [SerializeField] long pulseGap = 40;
    // A colour bonus can take most of the grid; longer patterns are cut to this many buzzes.
    [SerializeField] int maxPulses = 12;

    private void Awake()
    {
        _VM = this;
    }

    /// <summary>
    /// kind: "Swap" (a piece picked for swapping), "SwipeCorrect" (the traced shape matches),
    /// "NormalSwipe" (a shape taken; amount is its number of seeds), "Bonus" (a colour bonus;
    /// amount is its number of cells).
    /// </summary>
    internal void Vibrate(string kind, int amount)
    {
        switch (kind)
        {
            case "Swap":
                IntenseVibration.Instance.Vibrate(swapTime);
                break;
            case "SwipeCorrect":
                IntenseVibration.Instance.Vibrate(swipeCorrectTime);
                break;
            case "NormalSwipe":
                IntenseVibration.Instance.Vibrate(Pattern(amount, seedPulseTime), -1);
                break;
            case "Bonus":
                IntenseVibration.Instance.Vibrate(Pattern(amount, bonusPulseTime), -1);
                break;
            default:
                Debug.Log("VibrateManager: no vibration for " + kind);
                break;
        }
    }

    /// <summary>
    /// An off/on pattern (it starts with an off time) of one buzz for each of amount, at least one
    /// and at most maxPulses. For example 3 gives {0, pulse, gap, pulse, gap, pulse}.
    /// </summary>
    long[] Pattern(int amount, long pulse)
    {
        int pulses = Mathf.Clamp(amount, 1, maxPulses);
        long[] pattern = new long[pulses * 2];
        for (int i = 0; i < pulses; i++)
        {
            pattern[i * 2] = i == 0 ? 0 : pulseGap;
            pattern[i * 2 + 1] = pulse;
        }
        return pattern;
    }
}
