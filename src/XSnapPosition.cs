/*
 * Moves an object with its launcher until it reaches its grid cell, then tweens it into that cell.
 * SetToLauncher must run first, since Update, Launch and the snap step all use the stored
 * launcher. While attached, Update re-pins the object to the launcher every frame and checks the
 * distance to the X component's Cell. Snapping detaches the object, resets the launcher and starts
 * a LeanTween move. MoveToNewTarget and Reset behave differently depending on whether the object
 * is still attached.
 */
using UnityEngine;

public class XSnapPosition : MonoBehaviour
{
    internal LTDescr MovingTween;

    private X XScript;
    private Launcher launcherAttached;
    internal bool isSetToLauncher;
    private bool snapAfterFall;

    public LeanTweenType _TweenType;
    public float _Time;

    internal bool IsMovingToCell { get; private set; }

    private void Awake()
    {
        XScript = GetComponent<X>();
    }

    private void Update()
    {        
        if (IsMovingToCell)
        {
            CheckAvailableDistances(ref XScript.Cell);           
        }

        if (isSetToLauncher && !XScript.swipePopped)
        {
            transform.position = launcherAttached.transform.position;
        }
    }

    internal void SetToLauncher(ref Launcher launch)
    {
        launch.isActive = true;
        IsMovingToCell = true;
        launcherAttached = launch;
        isSetToLauncher = true;
        launch.GetComponent<Rigidbody>().isKinematic = false;
    }

    internal void Launch()
    {
        launcherAttached.SetTarget(XScript.Cell_.background);    
    }

    private void CheckAvailableDistances(ref GridCell cellToSnapTo)
    {
	    bool snap = false;
	    
        // snap to cell if close 
         snapAfterFall = true;
         // Vector2.Distance ignores z, so only the planar gap counts against the 0.305 threshold.
         float distanceToCell = Vector2.Distance(transform.position, cellToSnapTo.cellPosition);
         if (distanceToCell < 0.305f && snapAfterFall)
         {
             snap = true;
             snapAfterFall = false;
         }
         //snap to cell if dragged below a cell (would fall to the bottom) 
         else if (XScript.transform.position.y < cellToSnapTo.cellPosition.y - 0.2f && snapAfterFall)
         {
             snap = true;
             snapAfterFall = false;
         }
         
         if (snap)
         {
             SnapCellToPosition(ref cellToSnapTo);
         }
    }

    private void SnapCellToPosition(ref GridCell cellToSnapTo) 
    {
        // The shared counter is decremented only when the flag was set, and the flag is then
        // cleared, so one object lowers it at most once.
        if(XScript.isBelowSlide)
        {
            XManager.numberBelowSlides--;
        }     
        XScript.isBelowSlide = false;  
        isSetToLauncher = false;     
        launcherAttached.Reset();            
        XScript.Cell_.BackgroundScript.XConnectAtBeginning();
        if (!XScript.swipePopped)
        {
            // Cancelling first stops earlier tweens on the object from competing with the snap
            // move.
            LeanTween.cancel(XScript.gameObject);
            MoveToNewTarget(cellToSnapTo.background, LeanTweenType.easeOutCirc, _Time, 0);
        }
        // Clearing this ends the per-frame distance checks in Update.
        IsMovingToCell = false;
    }

    public void MoveToNewTarget(Transform cellPosition, LeanTweenType ease, float _speed, float _delay, System.Action action = null)
    {
        // While attached, the target goes to the launcher and no tween starts, so MovingTween
        // keeps its previous value.
        if (isSetToLauncher)
        {
            launcherAttached.SetTarget(cellPosition);
            return;
        }
		MovingTween = LeanTween.move(gameObject, cellPosition, _speed).setEase(ease).setDelay(_delay).setOnComplete(action);
    }
    
    public void Reset()
    {
        LeanTween.cancel(gameObject);
        
        if (isSetToLauncher)
        {
            // The launcher is reset only when one is attached.
            launcherAttached.Reset();	
            isSetToLauncher = false;   
        }
        IsMovingToCell = false;
        snapAfterFall = false;
    }

    
}
