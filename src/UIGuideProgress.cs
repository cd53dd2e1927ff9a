using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The progress guide on the map: steps done out of eight, worlds on the world map and levels in a
/// world. The Animator plays the moves; the fill and the text show the value.
/// </summary>
public class UIGuideProgress : MonoBehaviour
{
    [SerializeField]
    private Animator _Anim;

    [SerializeField]
    private Image progressFill;

    [SerializeField]
    private Text progressText;

    private const int steps = 8;

    /// <summary>
    /// The state at start, without the progress animation.
    /// </summary>
    internal void InitAnim(int progress)
    {
        _Anim.SetInteger("progress", progress);
        _Anim.SetTrigger("Init");
        ShowProgress(progress);
    }

    internal void SetProgressAnim(int progress)
    {
        _Anim.SetInteger("progress", progress);
        _Anim.SetTrigger("SetProgress");
        ShowProgress(progress);
    }

    /// <summary>
    /// Levels done in the world; animate false only sets the value (after a loss).
    /// </summary>
    internal void SetBetweenLevelsAnim(int levelsDone, bool animate = true)
    {
        _Anim.SetInteger("progress", levelsDone);
        if (animate)
        {
            _Anim.SetTrigger("BetweenLevels");
        }
        ShowProgress(levelsDone);
    }

    /// <summary>
    /// Fades the guide in, or out with false.
    /// </summary>
    internal void DoFadeAnim(bool show = true)
    {
        _Anim.SetBool("show", show);
    }

    private void ShowProgress(int progress)
    {
        int done = Mathf.Clamp(progress, 0, steps);
        progressFill.fillAmount = (float)done / steps;
        progressText.text = done.ToString() + "/" + steps.ToString();
    }
}
