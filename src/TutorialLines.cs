using UnityEngine;

/// <summary>
/// Marks the object that holds the tutorial's swipe lines. XLineTut keeps a reference to it; the
/// line itself is drawn by XLineTut.
/// </summary>
public class TutorialLines : MonoBehaviour
{
}
