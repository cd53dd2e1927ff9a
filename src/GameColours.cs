/*
 * Shares one colour through a static reference set in Awake.
 */
using UnityEngine;

public class GameColours : MonoBehaviour {

    public static GameColours _GameColours;

    public Color levelRingColour;

    private void Awake()
    {
        _GameColours = this;   
    }
}
