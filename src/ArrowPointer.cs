/*
 * Shows and hides a pointer arrow through an animator flag and tints its image. Show applies the
 * colour at once and can fade it back to white, while Hide applies the colour 0.3 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArrowPointer : MonoBehaviour
{
    [SerializeField] Animator _Anim;

    public Image img;
    Color SetCol = Color.white;
    internal void Show(Color col, bool showDiff)
    {
        SetCol = col;
        ColourChange();
        _Anim.SetBool("ShowArrow", true);
        // Cancelling first stops a pending white fade from an earlier Show from overriding the new
        // colour.
        LeanTween.cancel(img.gameObject);
        if (showDiff)
        {
            LeanTween.color(img.GetComponent<RectTransform>(), Color.white, 1.2f).setDelay(2.2f);
        }
    }

    internal void Hide(Color col)
    {
        LeanTween.cancel(img.gameObject);
        SetCol = col;
        _Anim.SetBool("ShowArrow", false);
        // Invoke looks the method up by this name string, so renaming ColourChange would silently
        // stop the delayed tint.
        Invoke("ColourChange",0.3f);
    }

    void ColourChange()
    {
        img.color = SetCol;
    }
}
