/*
 * Presents one grid cell's background: its state objects, outline highlight, scale animations,
 * bubble and ice effects, and sounds. SetGridCell must link the GridCell before any member that
 * reads _GridCell. SetGridState records the state number on the GridCell, sets the animator's
 * CellType and shows only the matching gridStates child. A bubble moves from the background to the
 * placed X through AddXTasks, XConnectAtBeginning and SetBecaudeOFDist. PopBubble is a coroutine
 * that clears the bubble and runs the X's float-and-pop sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class XBackground : MonoBehaviour
{

    public PlaySoundChild _ObjectSounds;

    /// <summary>
    /// Indexed by state number: SetGridState, ActivateSpecific and RemoveSpecific use the
    /// GridStateNumbers value directly as the index.
    /// </summary>
    public GridState[] gridStates;

    public CellRotationLogic _RotateLogic;

    /// <summary>
    /// Set only by SetGridState with the Bubble state, and cleared by SetBecaudeOFDist and
    /// PopBubble.
    /// </summary>
    bool hasBubble;

    private GridCell gridCell;

    /// <summary>
    /// Captured in Start; the scale tweens grow from this value or return to it.
    /// </summary>
    private Vector3 bScale;
    public Image boostImage;


    public bool Test;
    public Collider2D XBCollider;
    public Animator animator;

    public CellHideMode cellHideMode;
    public GameObject cellOutline;
    public RectTransform cellWhiteOutline;

    /// <summary>
    /// Defaults to normal, the first enum value, so outline changes work before InteractionMode is
    /// ever called.
    /// </summary>
    CellNormalMode currentMode;

    public GridCell _GridCell
    {
        get
        {
            return gridCell;
        }
    }

    public Vector3 BScale
    {
        get
        {
            return bScale;
        }

    }
    /// <summary>
    /// Does nothing while in no_interaction, so only InteractionMode, which resets currentMode
    /// first, leaves that mode. Any running fade is cancelled before a new 0.22 s fade to alpha 0
    /// (normal) or 1 (highlight) starts.
    /// </summary>
    private void SetNormalCell(CellNormalMode mode)
    {
        if(currentMode != CellNormalMode.no_interaction)
        {
            LeanTween.cancel(cellWhiteOutline.gameObject);
            if (mode == CellNormalMode.normal)
            {
                cellOutline.SetActive(true);
                cellWhiteOutline.gameObject.SetActive(true);
                LeanTween.alpha(cellWhiteOutline, 0f, 0.22f).setEase(LeanTweenType.easeInSine);
            }
            else if (mode == CellNormalMode.highlight)
            {
                cellOutline.SetActive(true);
                cellWhiteOutline.gameObject.SetActive(true);
                LeanTween.alpha(cellWhiteOutline, 1f, 0.22f).setEase(LeanTweenType.easeInSine);
            }

            currentMode = mode;

        }

    }

    internal void NoInteractionMode()
    {
        cellOutline.SetActive(false);
        cellWhiteOutline.gameObject.SetActive(false);

        currentMode = CellNormalMode.no_interaction;
        cellHideMode = CellHideMode.hide;
    }


    internal void InteractionMode()
    {
        currentMode = CellNormalMode.normal;
        cellHideMode = CellHideMode.none;
        SetNormalCell(CellNormalMode.normal);
    }

    /// <summary>
    /// The state number becomes Empty at once while the hide animation waits removeTime.
    /// SetGridState is not used, so the state objects and CellType stay as they were.
    /// </summary>
    internal void HideAndNoInteraction(float removeTime)
    {
        Invoke("HideNoInteractionAnimPlay", removeTime);
        _GridCell.gridState = (int)XManager.GridStateNumbers.Empty;

    }

    void HideNoInteractionAnimPlay()
    {
        animator.SetTrigger("HideNoInteraction");
        _ObjectSounds.PlayClip(26);
    }

    public void SetNoInteractionState()
    {
        // Unlike HideAndNoInteraction, this goes through SetGridState, so the Empty child and the
        // animator update immediately.
        SetGridState((int)XManager.GridStateNumbers.Empty);
    }



    internal enum CellNormalMode { normal, highlight, no_interaction }

    void Awake()
    {
        animator = GetComponent<Animator>();
        XBCollider = GetComponent<Collider2D>();

    }

    void Start()
    {
        bScale = transform.localScale;
    }



    internal bool _hasBubble
    {
        get 
        {
            return hasBubble;
        }

    }

    public X _X_
    {
        get
        {
            return _GridCell._X_;
        }
    }

    public enum CellHideMode { none=0, keep=1, hide=2}

    public void AddToNextCell()
    {
        SetNormalCell(CellNormalMode.highlight);
    }
    public void ChangeColour()
    {
        SetNormalCell(CellNormalMode.normal);
    }

    public void RemoveFromNextCell()
    {
        SetNormalCell(CellNormalMode.normal);
    }

    public void CellNotInUseTapFeedback()
    {
        // Only Bubble, Normal, Glass_01 and Glass_02 cells that hold no X play the tap feedback.
        if (_GridCell.gridState == (int)XManager.GridStateNumbers.Bubble || _GridCell.gridState == (int)XManager.GridStateNumbers.Normal ||_GridCell.gridState == (int)XManager.GridStateNumbers.Glass_01 || _GridCell.gridState == (int)XManager.GridStateNumbers.Glass_02)
        {
            if (!_GridCell.inUse)
            {
                animator.SetTrigger("Clicked");
            }
        }
    }
    public void BackgroundAnim()
    {
        animator.Play("XBackgroundAnim");
        LeanTween.cancel(gameObject);
        // Grows to 112% of the base scale over 1.5 s, for example from 1 to 1.12.
        LeanTween.scale(gameObject, (bScale * 1.12f), 1.5f).setEase(LeanTweenType.easeOutQuint);

    }

    public void ResetFromSwipe()
    {
        animator.SetBool("CellRewarding", false);
        if (animator.GetBool("CellBoost"))
        {
            animator.SetTrigger("Pop");
        }
        LeanTween.cancel(gameObject);
        // Snaps the scale to zero and springs it back to bScale over 1 s with an elastic ease, so
        // the cell pops back in.
        gameObject.transform.localScale = Vector3.zero;

        LeanTween.scale(gameObject,bScale,1f).setEase(LeanTweenType.easeOutElastic);
    }

    /// <summary>
    /// Waits for the X to arrive only when both the placed X and this background carry a bubble.
    /// </summary>
    internal void XConnectAtBeginning()
    {
        if(_GridCell._X_ != null)
        {
            if (_GridCell._X_.hasBubble)
            {
                if (hasBubble)
                {
                    StartCoroutine(CheckDistanceFromBubble());
                }

            }
        }
        
    }


    /// <summary>
    /// Hands the bubble to the X: the background drops its bubble and returns to Normal. Callers
    /// pass false when they set InBubble on the X themselves; with true, _X_ must be non-null.
    /// </summary>
    internal void SetBecaudeOFDist(bool setAnim = true)
    {
        if (setAnim)
        {
            _GridCell._X_._Animator.SetBool("InBubble", true);

        }
        hasBubble = false;
        SetGridState((int)XManager.GridStateNumbers.Normal);
    }

    float CheckDistance()
    {
        return Vector2.Distance(transform.position, _GridCell._X_.transform.position);
    }

    IEnumerator CheckDistanceFromBubble()
    {
        // Polls every frame until the X is within 0.1 world units of this cell, then hands the
        // bubble over.
        yield return new WaitUntil(() => (CheckDistance() <= 0.1f));
        SetBecaudeOFDist(true);


    }

    /// <summary>
    /// Called when an X is placed or swapped in, so a bubble already on this cell carries over to
    /// the new X.
    /// </summary>
    internal void AddXTasks()
    {
        if (hasBubble)
        {
            _GridCell._X_.SetHasBubble();

        }
    }

    /// <summary>
    /// Clears the flags at once, waits a frame and then time seconds, and starts the float. It
    /// plays two sounds a frame apart, then waits timeToFloat + 0.7 × delay before the pop; for
    /// example, 1 s and 0.5 s give 1.35 s. After 6 s more it resets the bubble logic.
    /// </summary>
    internal IEnumerator PopBubble(float time, X _x, Transform newParent, float random, float timeToFloat, float delay)
    {
        if (hasBubble)
        {
            hasBubble = false;
            // Only the two state objects and the stored number change, not the animator's
            // CellType.
            RemoveSpecific((int)XManager.GridStateNumbers.Bubble);
            ActivateSpecific((int)XManager.GridStateNumbers.Normal);
        }


        _x.hasBubble = false;
        _x.isGoingToHaveBubble = false;
        yield return new WaitForEndOfFrame();

        yield return new WaitForSeconds(time);



        // timeToFloat and delay are passed by ref, so FloatToTarget can change the values used in
        // the later wait.
        _x._bubbleLogic.FloatToTarget(ref newParent, ref timeToFloat, ref delay);

        _ObjectSounds.PlayClip(24);
        _x._Animator.SetBool("InBubble", false);
        _x._Animator.SetTrigger("PopBubble");

        yield return new WaitForEndOfFrame();
        _ObjectSounds.PlayClip(3);

        yield return new WaitForSeconds(timeToFloat + (delay * 0.7f));
        _x._bubbleLogic.PopBubble();
        _ObjectSounds.PlayClip(2);

        yield return new WaitForSeconds(6f);


        _x._bubbleLogic.Reset();
        yield return null;
    }

    /// <summary>
    /// For Bubble, hasBubble is set and HasBubble fires before the objects switch. A state number
    /// at or beyond gridStates.Length leaves every child inactive.
    /// </summary>
    internal void SetGridState(int gridState)
    {
        if (gridState == (int)XManager.GridStateNumbers.Bubble)
        {
            hasBubble = true;
            animator.SetTrigger("HasBubble");
        }
        _GridCell.gridState = gridState;
        animator.SetInteger("CellType", gridState);
        
           

       
        for (int i = 0; i < gridStates.Length; i++)
        {
            if(gridState == i)
            {
                gridStates[i].gameObject.SetActive(true);
            }
            else
            {
                gridStates[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unlike SetGridState, this leaves the other state objects and the animator untouched.
    /// </summary>
    void  ActivateSpecific(int gridsate_)
    {
        _GridCell.gridState = gridsate_;
        gridStates[gridsate_].gameObject.SetActive(true);
    }
    void RemoveSpecific(int gridsate_)
    {

        gridStates[gridsate_].gameObject.SetActive(false);
    }

    /// <summary>
    /// Must be called before anything reads _GridCell; it also starts the rotation logic for the
    /// same cell.
    /// </summary>
    internal void SetGridCell(GridCell _gridCell)
    {
        gridCell = _gridCell;
        _RotateLogic.MStart(_gridCell);
    }

    internal void ActivateSlide()
    {
        animator.SetTrigger("slide");
    }

    /// <summary>
    /// The sound is chosen from the gridState argument, not the cell's current state. States other
    /// than the three glass tiers play the animation with no sound.
    /// </summary>
    internal IEnumerator PopIce(int gridState, float removeTime)
    {
        yield return new WaitForSeconds(removeTime);
        animator.SetTrigger("icepop");

        if(gridState == (int)XManager.GridStateNumbers.Glass_01)// 4 = ice t1
        {
            _ObjectSounds.PlayClip(55);
        }
        else if(gridState == (int)XManager.GridStateNumbers.Glass_02) // 5 = ice t2
        {
            _ObjectSounds.PlayClip(54);
        }
        else if(gridState == (int)XManager.GridStateNumbers.Glass_03) // 6 = ice t3
        {
            _ObjectSounds.PlayClip(53);
        }

    }

}
