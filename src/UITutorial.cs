using UnityEngine;

/// <summary>
/// The tutorial's on-screen guide. XLineTut and TutorialHighlight move the hand to the cell to tap
/// and along the highlighted swipe.
/// </summary>
public class UITutorial : MonoBehaviour
{
    public Transform hand;
}
