/*
 * Turns pointer input into either a swipe path or a tile swap on the grid, with SwipeMode choosing
 * which each frame. In normal mode a small state machine held in caseSwitch extends the path one
 * orthogonal, same-coloured neighbour at a time. It records each step as a direction and hands the
 * directions to ShapeManager while dragging and again on release. Three parallel lists (the cells,
 * the tile on each cell when it was added, and the moves) must stay in step, and
 * ResetShapeSwipping clears them together. In swap mode two adjacent tiles are picked and tweened
 * into each other's cells.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class ShapeSwipe : MonoBehaviour {

    
    [SerializeField]
    private ShapeManager ShapeManagerS;
    [SerializeField]
    private Game _Game;
    [SerializeField]
    private XManager XManagerScript;
    /// <summary>
    /// Values for SwipeMode, which is set from outside through CaseSwipe; any other value makes
    /// Update do nothing.
    /// </summary>
    const int NORMAL = 0;
    const int SWITCHX = 1;
    int SwipeMode;
    public int CaseSwipe { set { SwipeMode = value; } }

    private X currentHitX;


    /// <summary>
    /// One entry per move, so once the path has started it holds one entry fewer than
    /// combinationCell.
    /// </summary>
    private List<ShapeManager.direction> currentCombination = new List<ShapeManager.direction>();
    private List<GridCell> combinationCell = new List<GridCell>();
    /// <summary>
    /// The tile that sat on each path cell when it was added; CheckAllComboCells compares against
    /// it to notice a tile that has since moved or vanished.
    /// </summary>
    private List<X> combinationX = new List<X>();
    internal X firstX;
    [SerializeField]
    SoundBehaviours _Sounds;

    private List<X> SwapCells = new List<X>();
    private List<X> AllowedSwaps = new List<X>();

    /// <summary>
    /// State of NormalSwipe: 1 waits for a held button and a started path, 2 looks for a neighbour
    /// under the pointer, and 3 tries to add that neighbour.
    /// </summary>
    private int caseSwitch = 1;
    /// <summary>
    /// True once the current path has been finished or discarded, so a release is handled only once
    /// per drag.
    /// </summary>
    private bool hasReset = true;

    void Update()
    {
        switch(SwipeMode)
        {
            case NORMAL:
                NormalSwipe();
            break;

            case SWITCHX:
                SwitchSwipe();
            break;
        }
    }

    void SwitchSwipe()
    {
        // Every frame the button is held, the hit tile goes to AddSwapCell; a repeat on the same
        // tile is ignored because a tile is not its own neighbour.
        if (Input.GetMouseButton(0))
        {
            X hitX = DoRaycast();

            if (hitX != null)
            {
                AddSwapCell(hitX);
            }
        }
    }

    /// <summary>
    /// Only in-use neighbours of the path's last cell are tested. The pointer's world position is
    /// hit-tested with Physics2D.OverlapPoint and compared with each neighbour's background
    /// collider, so the path grows by at most one orthogonal step per check. Needs at least one
    /// cell in the path.
    /// </summary>
    private X RaycastNeighbours()
    {
        List<GridCell> neighbours = GetNeighbours(combinationCell[combinationCell.Count - 1]);
        Vector2 vec = _Game.mainCam.ScreenToWorldPoint(Input.mousePosition);
        for (int i = 0; i < neighbours.Count; i++)
        {
            if (neighbours[i].inUse && neighbours[i].BackgroundScript.XBCollider == Physics2D.OverlapPoint(vec))
            {
                return neighbours[i]._X_;
            }
        }

        return null;
    }

    void NormalSwipe()
    {
        // On release after a drag with at least the target's minimum move count, CheckShape
        // decides, and reset(true) skips the wrong-shape feedback because CheckShape already
        // handled it. A shorter drag resets with false, which flashes a wrong shape if two or more
        // cells were joined.
        if (!Input.GetMouseButton(0) && !hasReset)
        {
            bool hasFoundShape = false;
            if (currentCombination.Count >= ShapeManagerS.CurrentShape.lowestShapeNumSwipes)
            {
                ShapeManagerS.CheckShape(currentCombination, ref combinationCell);
                hasFoundShape = true;
            }
            ResetShapeSwipping(hasFoundShape);
            caseSwitch = 1;
        }
        // Runs every frame and aborts the drag if any path tile has moved or gone.
        CheckAllComboCells();
        switch (caseSwitch)
        {
            
            case 1:
                //Find the start of the combination.
                if (Input.GetMouseButton(0) && combinationCell.Count >= 1)
                {
                    // Leaving state 1 with hasReset false arms the release handling above.
                    caseSwitch = 2;
                    hasReset = false;
                }
                break;

            case 2:
                X hitX = RaycastNeighbours();

                if (hitX != null)
                {
                    currentHitX = hitX;
                    caseSwitch = 3;
                }
                else if (!Input.GetMouseButton(0) && combinationCell.Count < 1)
                {
                    caseSwitch = 1;
                }
                break;

            case 3:
                
                // CheckConditions returns to state 1 whenever the last cell still has a tile, so
                // one cell is added per 1-2-3 cycle across frames.
                CheckConditions();
                break;

            case 4:

                break;


        }
    }

    /// <summary>
    /// Aborts with shapeC true, so with no wrong-shape feedback, when a path cell is now empty or
    /// holds a different tile than when it was added. Relies on combinationX having one entry per
    /// cell, which AddCombination keeps.
    /// </summary>
    private void CheckAllComboCells()
    {
        for (int i = 0; i < combinationCell.Count; i++)
        {
            if (combinationCell[i]._X_ == null)
            {
                ResetShapeSwipping(true);
                caseSwitch = 1;
                break;
            }
            if (combinationCell[i]._X_ != combinationX[i])
            {
                ResetShapeSwipping(true);
                caseSwitch = 1;
                break;
            }
        }
    }
    /// <summary>
    /// True only when currentCell is one row or one column away from (row, col); diagonal cells and
    /// the same cell give false.
    /// </summary>
    bool CheckNeighbours(int row, int col, GridCell currentCell)
    {
        if (row + 1 == currentCell.row && col == currentCell.column)
        {
            return true;
        }
        if (row - 1 == currentCell.row && col == currentCell.column)
        {
            return true;
        }
        if (row == currentCell.row && col + 1 == currentCell.column)
        {
            return true;
        }
        if (row == currentCell.row && col - 1 == currentCell.column)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Cells are stored row-major, index = row * numberOfColums + column, so left and right are ±1
    /// and the rows either side are ±numberOfColums. The edge checks stop a cell wrapping to the
    /// next row. Example with 5 columns: cell 7 (row 1, column 2) yields 6, 8, 2, 12.
    /// </summary>
    internal List<GridCell> GetNeighbours(GridCell currentCell)
    {
        List<GridCell> neighboursCell = new List<GridCell>();
        if (currentCell.column - 1 >= 0)
        {
            neighboursCell.Add(XManagerScript.GridCells[currentCell.cellNum - 1]);
        }
        if (currentCell.column + 1 < XManagerScript.numberOfColums)
        {
            neighboursCell.Add(XManagerScript.GridCells[currentCell.cellNum + 1]);
        }
        if (currentCell.row - 1 >= 0)
        {
            neighboursCell.Add(XManagerScript.GridCells[currentCell.cellNum - XManagerScript.numberOfColums]);
        }
        if (currentCell.row + 1 < XManagerScript.numberOfRows)
        {
            neighboursCell.Add(XManagerScript.GridCells[currentCell.cellNum + XManagerScript.numberOfColums]);
        }

        return neighboursCell;
    }

    /// <summary>
    /// Checks the same four neighbours as GetNeighbours and returns true if any in-use one has
    /// colourX equal to col.
    /// </summary>
    internal bool NeighbourHasColour(GridCell currentCell, int col)
    {
        if (currentCell.column - 1 >= 0 && XManagerScript.GridCells[currentCell.cellNum - 1].inUse && XManagerScript.GridCells[currentCell.cellNum - 1].colourX == col)
        {
            return true;
        }
        if (currentCell.column + 1 < XManagerScript.numberOfColums && XManagerScript.GridCells[currentCell.cellNum + 1].inUse && XManagerScript.GridCells[currentCell.cellNum + 1].colourX == col)
        {
            return true;
        }
        if (currentCell.row - 1 >= 0 && XManagerScript.GridCells[currentCell.cellNum - XManagerScript.numberOfColums].inUse && XManagerScript.GridCells[currentCell.cellNum - XManagerScript.numberOfColums].colourX == col)
        {
            return true;
        }
        if (currentCell.row + 1 < XManagerScript.numberOfRows && XManagerScript.GridCells[currentCell.cellNum + XManagerScript.numberOfColums].inUse && XManagerScript.GridCells[currentCell.cellNum + XManagerScript.numberOfColums].colourX == col)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Down is row - 1 and up is row + 1, matching GetDir, so applying a recorded move to a cell
    /// lands on the next path cell. Returns null when the move would leave the grid.
    /// </summary>
    internal GridCell GetNeighboursByDir(GridCell currentCell, ShapeManager.direction dir)
    {
        if (dir == ShapeManager.direction.left)
        {
            if (currentCell.column - 1 >= 0)
            {
                return XManagerScript.GridCells[currentCell.cellNum - 1];
            }
        }
        else if (dir == ShapeManager.direction.right)
        {
            if (currentCell.column + 1 < XManagerScript.numberOfColums)
            {
                return XManagerScript.GridCells[currentCell.cellNum + 1];
            }
        }
        else if (dir == ShapeManager.direction.down)
        {
            if (currentCell.row - 1 >= 0)
            {
                return XManagerScript.GridCells[currentCell.cellNum - XManagerScript.numberOfColums];
            }
        }
        else if (dir == ShapeManager.direction.up)
        {
            if (currentCell.row + 1 < XManagerScript.numberOfRows)
            {
                return XManagerScript.GridCells[currentCell.cellNum + XManagerScript.numberOfColums];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns neighbouring tiles rather than cells; empty neighbour cells are skipped, so the list
    /// can hold fewer than four.
    /// </summary>
    private List<X> GetNeighboursX(X currentX)
    {
        List<X> neighboursX = new List<X>();
        GridCell currentCell = null;
        if (currentX.Cell_.column - 1 >= 0)
        {
            currentCell = XManagerScript.GridCells[currentX.Cell_.cellNum - 1];
            if (currentCell._X_ != null)
            {
                neighboursX.Add(currentCell._X_);
            }
        }
        currentCell = null;
        if (currentX.Cell_.column + 1 < XManagerScript.numberOfColums)
        {
            currentCell = XManagerScript.GridCells[currentX.Cell_.cellNum + 1];
            if (currentCell._X_ != null)
            {
                neighboursX.Add(currentCell._X_);
            }
        }
        currentCell = null;
        if (currentX.Cell_.row - 1 >= 0)
        {
            currentCell = XManagerScript.GridCells[currentX.Cell_.cellNum - XManagerScript.numberOfColums];
            if (currentCell._X_ != null)
            {
                neighboursX.Add(currentCell._X_);
            }
        }

        currentCell = null;
        if (currentX.Cell_.row + 1 < XManagerScript.numberOfRows)
        {
            currentCell = XManagerScript.GridCells[currentX.Cell_.cellNum + XManagerScript.numberOfColums];
            if (currentCell._X_ != null)
            {
                neighboursX.Add(currentCell._X_);
            }
        }
        return neighboursX;
    }

    private void CheckConditions()
    {
        // If the last cell has lost its tile, caseSwitch stays at 3 and the next frame's
        // CheckAllComboCells aborts the drag.
        if (combinationCell[combinationCell.Count - 1]._X_ != null)
        {
            X lastX = combinationCell[combinationCell.Count - 1]._X_;
            int col = lastX.Cell_.column;
            int row = lastX.Cell_.row;
            bool isNeighbour = false;

            // Only a same-coloured tile can join. Moving back onto the second-to-last cell undoes
            // the last step instead: the last tile is switched off, and one entry comes off each
            // list and off the line, keeping them in step.
            if (lastX.colourX == currentHitX.colourX)
            {
                isNeighbour = CheckNeighbours(row, col, currentHitX.Cell_);
                if (combinationCell.Count > 1)
                {
                    if (combinationCell[combinationCell.Count - 2]._X_.gameObject.GetInstanceID() == currentHitX.gameObject.GetInstanceID())
                    {
                        isNeighbour = false;
                        combinationCell[combinationCell.Count - 1]._X_.GetComponent<X>().SwipeOff();
                        combinationCell.RemoveAt(combinationCell.Count - 1);
                        combinationX.RemoveAt(combinationX.Count - 1);
                        currentCombination.RemoveAt(currentCombination.Count - 1);
                        _Game._XLine.RemoveSegment();
                    }
                }
            }

            // At most five cells, i.e. four moves, which a Square loop needs. Only the immediately
            // previous cell triggers the undo, so the path may re-enter its start cell to close
            // that loop.
            if (isNeighbour && combinationCell.Count < 5)
            {
                bool canSwipeOnTutorial = true;
                // In the tutorial with input mode Both, only cells belonging to the highlighted
                // swipe may be added.
                if (_Game.IsPlayTutorial && combinationCell.Count >= 1)
                {
                    if (_Game._TutHL.GetCurrentTutInput == TutorialHighlight.PlayerInput.Both)
                    {
                        canSwipeOnTutorial = _Game._TutHL.SwipeContainsCell(currentHitX.Cell_.cellNum);
                    }
                }

                if (canSwipeOnTutorial && !currentHitX.isBelowSlide)
                {
                    _Game._XLine.AddSegment(currentHitX.Cell_.cellPosition );
                    currentHitX.OpenEyes();
                    AddCombination(currentHitX.Cell_);
                    // The check runs whenever the path has reached the target's minimum length, so
                    // a match can be recorded before the button is released.
                    if (currentCombination.Count >= ShapeManagerS.CurrentShape.lowestShapeNumSwipes)
                    {
                        ShapeManagerS.CheckCorrectShape(currentCombination, combinationCell);
                    }
                }
            }

            caseSwitch = 1;
        }
    }

    /// <summary>
    /// Returns the tile on the background object that Game reports under the pointer, or null when
    /// nothing tagged XB is hit or that background is empty.
    /// </summary>
    private X DoRaycast()
    {
        GameObject hitObj = _Game.FindObject();
        if (hitObj != null && hitObj.tag == "XB")
        {
            XBackground background = hitObj.GetComponent<XBackground>();
            if (background._X_ != null)
            {
                return background._X_.GetComponent<X>();
            }
        }

        return null;
    }

    /// <summary>
    /// The first pick highlights the tile and its occupied neighbours; a second pick is accepted
    /// only if its cell is adjacent to the first, and then the swap happens. Both picks are ignored
    /// during the tutorial.
    /// </summary>
    public void AddSwapCell(X _x)
    {
        if (SwapCells.Count < 1)
        {
            if (!_Game.IsPlayTutorial)
            {
                _x.AddToSwap();
                SwapCells.Add(_x);

                VibrateManager._VM.Vibrate("Swap", 1);
                AllowedSwaps = GetNeighboursX(SwapCells[0]);
                for (int i = 0; i < AllowedSwaps.Count; i++)
                {
                    AllowedSwaps[i].ShowAllowedSwap();
                }
            }
        }
        else
        {
            if (!_Game.IsPlayTutorial && GetNeighbours(SwapCells[0].Cell_).Contains(_x.Cell_))
            {
                VibrateManager._VM.Vibrate("Swap", 1);
                _x.AddToSwap();
                SwapCells.Add(_x);
                if (SwapCells.Count >= 2)
                {
                    DoSwap();
                }
            }
        }
    }

    void DoSwap()
    {
        X xFirst = SwapCells[0];
        X xSecond = SwapCells[1];

        //Remove highlight from the first selected.
        xFirst.RemoveSwap();

        GridCell firstCell = SwapCells[0].Cell_;
        GridCell secondCell = SwapCells[1].Cell_;

        // Cancelling first stops an earlier tween still running on either tile from fighting the
        // new move.
        LeanTween.cancel(xFirst.gameObject);
        LeanTween.cancel(xSecond.gameObject);

        // Targets are read before NewCell reassigns the cells, so each tile heads to the other's
        // old position over two seconds.
        LeanTween.move(xFirst.gameObject, xSecond.Cell_.cellPosition, 2f).setEase(LeanTweenType.easeOutElastic);
        LeanTween.move(xSecond.gameObject, xFirst.Cell_.cellPosition, 2f).setEase(LeanTweenType.easeOutElastic);
    
        // firstCell and secondCell were captured before this for the same reason; the logical
        // cells change at once while the movement plays.
        xFirst.NewCell(secondCell);
        xSecond.NewCell(firstCell);
        SwapReset();
    }

    /// <summary>
    /// Clears the swap highlights on the picked and neighbouring tiles and empties both lists,
    /// ready for a new first pick.
    /// </summary>
    public void SwapReset()
    {
        for (int i = 0; i < SwapCells.Count; i++)
        {
            SwapCells[i].RemoveSwap();
        }
        for (int i = 0; i < AllowedSwaps.Count; i++)
        {
            AllowedSwaps[i].RemoveSwap();
        }
        SwapCells.Clear();
        AllowedSwaps.Clear();
    }

    /// <summary>
    /// Adds a cell and its current tile. From the second cell on, the step from the previous cell
    /// becomes a direction, and the line animation starts at the previous cell. Example: previous
    /// at row 2, column 3, new at row 3, column 3 gives (0, 1), which GetDir maps to up.
    /// </summary>
    public void AddCombination(GridCell cell)
    {
        combinationCell.Add(cell);
        combinationX.Add(cell._X_);
        // The pop sound receives the cell's position in the path, 0 for the first cell.
        _Sounds.PlayPop(combinationCell.Count - 1);
           
        

        if (combinationCell.Count >= 2)
        {
            ShapeManagerS.CheckingShape = true;

            ShapeManager.direction _direction = GetDir(combinationCell[combinationCell.Count - 1].column - combinationCell[combinationCell.Count - 2].column, combinationCell[combinationCell.Count - 1].row - combinationCell[combinationCell.Count - 2].row);
            _Game._XLine.AddAnimation( _direction, combinationCell[combinationCell.Count - 2].cellPosition);
            currentCombination.Add(_direction);
        }
    }


    /// <summary>
    /// Any delta other than the three listed, including (-1, 0) and non-adjacent steps, returns
    /// left.
    /// </summary>
    private ShapeManager.direction GetDir(int xDir, int yDir)
    {
        if (xDir == 0 && yDir == 1)
        {
            return ShapeManager.direction.up;
        }
        else if (xDir == 0 && yDir == -1)
        {
            return ShapeManager.direction.down;
        }
        else if (xDir == 1 && yDir == 0)
        {
            return ShapeManager.direction.right;
        }
        return ShapeManager.direction.left;
    }

    /// <summary>
    /// shapeC true means the drag ends without wrong-shape feedback, after a found shape or an
    /// abort; false with two or more cells flashes the wrong state on every tile. Cell tiles get
    /// ResetAnim only when shapeC is false, while the recorded tiles in combinationX get it every
    /// time. Ends with all lists empty and the state machine back at 1.
    /// </summary>
    public void ResetShapeSwipping(bool shapeC = false)
    {
        if (!shapeC && combinationCell.Count >= 2)
        {
            _Game._GameGUI._TargetShapes.WrongShape();
            for (int i = 0; i < combinationCell.Count; i++)
            {
                combinationCell[i]._X_.ActivateWrongShape();
            }
        }
        for (int cells = 0; cells < combinationCell.Count; cells++)
        {
            if (combinationCell[cells] != null)
            {

                combinationCell[cells].BackgroundScript.ResetFromSwipe();
                if (!shapeC && combinationCell[cells]._X_ != null)
                    combinationCell[cells]._X_.ResetAnim();
            }
        }

        for (int i = 0; i < combinationX.Count; i++)
        {
            combinationX[i].ResetAnim();
        }

        _Game._XLine.ResetLine();
        // Clears ShapeManager's match flag, so a match from this drag cannot carry into the next
        // one.
        ShapeManagerS.Reset();
        currentCombination.Clear();
        combinationCell.Clear();
        combinationX.Clear();

        caseSwitch = 1;
        hasReset = true;
    }

}
