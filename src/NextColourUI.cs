using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the colour of the seed after the one about to be thrown.
/// </summary>
public class NextColourUI : MonoBehaviour
{
    [SerializeField] private Animator _Anim;
    [SerializeField] private Image _ColourImage;
    /// <summary>
    /// One sprite a seed colour.
    /// </summary>
    [SerializeField] private Sprite[] colourSprites;

    internal void SetState(int colour)
    {
        _Anim.SetInteger("colour", colour);
        _Anim.SetTrigger("change");
        _ColourImage.sprite = colourSprites[colour];
    }
}
