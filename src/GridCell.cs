/*
 * Holds one grid slot's position, row and column, occupancy and the X placed in it. Placing or
 * clearing an X is forwarded to the slot's XBackground, which keeps the bubble state and outline
 * in step.
 */
using UnityEngine;

[System.Serializable]
public class GridCell
{
    XManager XManagerScript;
    public int cellNum;
    public Vector3 cellPosition;
    public int column;
    public int row;
    public int colourX;
    public bool inUse;
    public bool beenSwiped;
    public X _X_;
    public int segmentNumber;
    internal int id = -1;
    public Transform background;
    public XBackground backgroundScript;

    internal int gridState;
    public bool isSegmented;
    public XBackground BackgroundScript {  get { return backgroundScript; } }

    /// <summary>
    /// backgroundScript is not set here, so it must be assigned before AddX, SwappedX or TempReset
    /// run, because all three dereference it.
    /// </summary>
    public GridCell(Vector3 pos, int ro, int colum, int cn, XManager xman)
    {
        XManagerScript = xman; 
        cellPosition = pos; 
        column = colum;
        row = ro;
        cellNum = cn;
        isSegmented = false;
        segmentNumber = 0;


    }

    /// <summary>
    /// With wait false the outline refresh is skipped, but AddXTasks still runs, so a bubble on
    /// this cell is still passed to the X.
    /// </summary>
    public void AddX(X theX, int col, bool wait = true)
    {
        inUse = true;
        _X_ = theX;
        colourX = col;
        XManagerScript.RemoveCell(this);
        BackgroundScript.AddXTasks();
        if (wait)
        {
        backgroundScript.ChangeColour();
        }

    }
    /// <summary>
    /// Unlike AddX, this never calls the manager's RemoveCell and always refreshes the outline.
    /// </summary>
    public void SwappedX(X theX, int col)
    {
        beenSwiped = false;
        inUse = true;
        _X_ = theX;
        colourX = col;
        BackgroundScript.AddXTasks();
        backgroundScript.ChangeColour();
    }


    public void TempReset()
    {
        beenSwiped = false;
        inUse = false;
        _X_ = null;
        backgroundScript.ChangeColour();
	}






}
