// Device stand-in for the IntenseVibration plugin: there is no vibration motor here, so each call prints one
// line telling what the device would vibrate.
using System;

public class IntenseVibration
{
    static readonly IntenseVibration instance = new IntenseVibration();

    IntenseVibration()
    {
    }

    public static IntenseVibration Instance
    {
        get { return instance; }
    }

    public void Vibrate(long milliseconds)
    {
        UnityEngine.Debug.Output("Vibrate: " + milliseconds + " ms");
    }

    public void Vibrate(long milliseconds, int intensity)
    {
        UnityEngine.Debug.Output("Vibrate: " + milliseconds + " ms, intensity " + intensity);
    }

    /// <summary>pattern: off and on times in ms, starting with an off time; repeat: the index to repeat from, -1 none.</summary>
    public void Vibrate(long[] pattern, int repeat)
    {
        UnityEngine.Debug.Output("Vibrate: pattern [" + string.Join(", ", pattern) + "] ms, repeat " + (repeat < 0 ? "none" : "from " + repeat));
    }

    public void Cancel()
    {
        UnityEngine.Debug.Output("Vibrate: cancel");
    }
}
