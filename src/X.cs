/*
 * Controls one reusable grid piece: its animator states, critter variant, bubble and ice flags,
 * and its link to a GridCell. MStart must run first to record defaultPos and hide the piece.
 * NewCell places the piece and calls SwappedX on the cell, which passes any bubble from the cell's
 * background onto the piece. RemoveTheX is a coroutine that waits, plays swipe particles or the
 * pop or outro animation, and for removals that are not outros waits out the animation and then
 * calls ResetX. ResetX returns every field to an unplaced default so the piece can be placed
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(XSnapPosition))]
public class X : MonoBehaviour
{
    private bool isMoving;
    [SerializeField]
    private XSnapPosition SnapScript;

    [SerializeField]
    internal BubbleLogic _bubbleLogic;
    public GridCell Cell;
    private bool isactive;
    public int colourX;
    private Vector3 defaultPos;
    public bool isPlaced;
    [SerializeField]
    private Animator _animator;

    public CanvasGroup cg;
    public bool withInBomb;
    public bool hasShot;
    private Vector3 jumpPos;

    [SerializeField]
	private GameObject[] critters;
	internal bool readyToBounce = true;

	public Transform flowerPlacement;

	public Transform seedParentTransform;
    public Transform seedTransform;

    [SerializeField]
    private CanvasGroup seedCanvas;

    internal bool hasBubble;

    /// <summary>
    /// NewCell treats this like hasBubble, so a piece about to receive a bubble is also flagged
    /// InBubble when it moves.
    /// </summary>
    internal bool isGoingToHaveBubble;
    private FlowerStar flowerStar;

    public bool swipePopped;
    public XParticles _xParticles;
	internal bool inIce;
	internal bool isBelowSlide;
    internal bool beingRemoved;

    public XSnapPosition SnapScript_
    {
        get
        {
            return SnapScript;
        }
    }
    public Animator _Animator
    {
        get
        {
            return _animator;
        }
    }

    public bool isActive { get => isactive; set => isactive = value; }
    public GridCell Cell_ { get => Cell; set => Cell = value; }

    internal void MStart()
    {

        transform.eulerAngles = Vector3.zero;
        defaultPos = transform.position;
        // Z was just zeroed, so this yields the identity rotation.
        transform.rotation = Quaternion.AngleAxis(transform.eulerAngles.z, Vector3.up);
        // Finishedjump snaps the piece to this fixed position.
        jumpPos = new Vector3(3.313f, 0.83f, -0.189f);
        // The piece starts invisible until its intro or placement shows it.
        cg.alpha = 0;
    }

    public void SpawnToGrid()
    {
        _animator.SetTrigger("Intro");
    }

    internal void SetFlowerStar(FlowerStar flowerS)
    {
        flowerStar = flowerS;
    }

    internal void RemoveFlowerStar()
    {
        flowerStar = null;
    }

    /// <summary>
    /// val picks one critter child to show: val 1 shows child 1 and hides the rest. An out-of-range
    /// val logs a warning and leaves every critter hidden. The animator parameter is set only while
    /// the object is active and its animator is enabled.
    /// </summary>
    public void SetCritterLayer(int val)
    {
        if (gameObject.activeInHierarchy && _Animator.enabled)
        {
            _Animator.SetInteger("color", val);
        }
        if (val < 0 || val >= critters.Length)
        {
            Debug.LogWarning("Grrr");
        }
        for (int i = 0; i < critters.Length; i++)
        {
            if (val != i)
            {
                critters[i].SetActive(false);

            }
            else
            {
                critters[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// beingRemoved is set before the invokeTime wait, so other code sees the removal at once.
    /// Tweens on this object are cancelled after the wait.
    /// </summary>
    internal IEnumerator RemoveTheX(bool fromSwipe, float invokeTime, bool popSeeds = false, bool outro = false, SpiritCollider statueCollider = null, Color particleSeedCol = default(Color), Material mat = null)
    {
        beingRemoved = true;
        yield return new WaitForSeconds(invokeTime);
        LeanTween.cancel(gameObject);
        float animWaitingTime = 0;
        if (!outro)
        {
            _Animator.SetBool("active", false);
        }
            
        if (fromSwipe)
        { 
            if (flowerStar != null)
            {
                flowerStar.Swiped();
                RemoveFlowerStar();
            }

            swipePopped = true;
            // SetParticle reads the collider's transform, so swipe removals need a statueCollider
            // passed in.
            _xParticles.SetParticle(statueCollider, mat,particleSeedCol);
            // A swipe adds 1 s to the final wait, and popSeeds adds the layer-1 clip length. For
            // example, a swipe plus a 0.5 s clip waits 1.5 s before ResetX.
            animWaitingTime++;
        }
        yield return new WaitForEndOfFrame();

        if (popSeeds)
        {
            _animator.SetTrigger("Pop");
            // Waits a frame after the trigger so the animator has processed it before the layer-1
            // state length is read.
            yield return new WaitForEndOfFrame();
            animWaitingTime += _animator.GetCurrentAnimatorStateInfo(1).length;

        }
        else if (outro)
        {
            _animator.SetTrigger("Outro");
            if (flowerStar != null)
            {
                flowerStar.Finished();
                RemoveFlowerStar();
            }
        }

        // Outro removals skip ResetX here, so the piece keeps its cell and flags after the outro.
        if (!outro)
        {
            yield return new WaitForSeconds(animWaitingTime);
            ResetX();
        }
        
    }

    internal void IceBlockPop()
    {
        _animator.SetTrigger("PopBubble");
	}

    internal void IceBlockActivate(bool active)
    {
        _animator.SetBool("inIce", active);
        inIce = active;
    }

    /// <summary>
    /// Needs Cell_ set, since it also starts the cell background's grow animation.
    /// </summary>
    internal void OpenEyes()
    {
        if(flowerStar != null)
        {
            flowerStar.OnSwipe(true);
        }
        _animator.SetBool("FingerON", true);
        Cell_.BackgroundScript.BackgroundAnim();
    }
    internal void CloseEyes()
    {
        _animator.SetBool("FingerON", false);
        if (flowerStar != null)
        {
            flowerStar.OnSwipe(false);
        }
    }

    public void AddToSwap()
    {
        _animator.SetBool("Swap", true);
    }

    public void ShowAllowedSwap()
    {

    }

    public void RemoveSwap()
    {
        _animator.SetBool("Swap", false);
    }

    public void SwipeOff()
    {

        ResetAnim();
    }

    public void Finishedjump()
    {
        transform.position = jumpPos;
    }
    /// <summary>
    /// Needs Cell_ set; the cell background snaps to zero scale and springs back.
    /// </summary>
    public void ResetAnim()
    {
        CloseEyes();
        Cell_.BackgroundScript.ResetFromSwipe();
    }

    /// <summary>
    /// Returns the piece to its unplaced defaults: clears bubble, ice, swipe and placement flags,
    /// drops the cell link, restores seed scale and alpha, and hides it with cg alpha 0.
    /// </summary>
    private void ResetX()
    {

        _animator.SetBool("InBubble", false);
        _animator.SetBool("FingerON", false);
        _Animator.SetBool("active", false);
        _bubbleLogic.Reset();
        beingRemoved = false;
        hasBubble = false;
        transform.position = defaultPos;
        SnapScript.Reset();
        isactive = false;
        hasShot = false;
        isMoving = false;
        withInBomb = false;
        Cell = null;
        seedTransform.localScale = Vector3.one;
        seedParentTransform.localScale = Vector3.one;
        transform.position = Vector3.zero;
        transform.eulerAngles = Vector3.zero;
        isPlaced = false;
        seedCanvas.alpha = 1f;
        cg.alpha = 0;
        swipePopped = false;
        inIce = false;
    }

    internal void SetHasBubble()
    {
        _bubbleLogic.IsInABubble(true);
        hasBubble = true;
    }

    /// <summary>
    /// The previous cell is read before Cell is overwritten. While moving with a bubble, the old
    /// background is switched to Normal with setAnim false, and InBubble is set on this piece
    /// directly.
    /// </summary>
    public void NewCell(GridCell newCell)
	{
        GridCell lastCell = Cell;
        _Animator.SetBool("active", true);
        Cell = newCell;
        isPlaced = true;
        Cell.SwappedX(this, colourX);
        if (lastCell != null)
        {
            if (isMoving)
            {
                if (hasBubble || isGoingToHaveBubble)
                {
                    lastCell.BackgroundScript.SetBecaudeOFDist(false);
                    _Animator.SetBool("InBubble", true);

                }
            }
        }
    }

    internal void ShuffleMode(bool shrink)
    {
        if (shrink)
        {
            LeanTween.scale(gameObject, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInQuad);
		}
        else
        {
            // The flower star's colour is refreshed on the grow step so it matches the piece's
            // current colourX.
            if (flowerStar != null)
            {
                flowerStar.ChangeColour(colourX);
            }
            LeanTween.scale(gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutQuad);

        }
    }

    internal void ActivateWrongShape()
    {
        _animator.SetTrigger("Incorrect");
    }
}
