/*
 * Turns the seeds in the four cells around a pressed cell as a group. BeginRotatingCells records
 * those neighbours in a fixed slot order, and each RotatingUpdate call runs one step of a mode
 * machine. A hold past 0.085 seconds switches from CONTINUEPRESS to SPIN, where the rotator
 * follows the pointer angle and the seeds ease after its spin parents. EndRotatingCells starts
 * ResetSpinMode, which settles on a quarter turn and moves the seeds to new cells only if every
 * target accepts one. It then turns the rotator back to zero and has GridRestructure reorder the
 * nearby columns before gameplay resumes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CellRotation : MonoBehaviour
{
    XManager _Xman;
    RotationLine Lines;
    float screenWidthPerc;
    CellRotationLogic cellRotate;
    int rotateMode;
    const int CONTINUEPRESS = 0;
    const int SPIN = 1;
    const int SETDEGREE = 2;
    const int NONE = 3;

    /// <summary>
    /// Sets how fast everything eases: the rotation slerps by deltaTime times speed, and the seeds
    /// by 2.5 times that.
    /// </summary>
    public float speed;
    bool hasSetFirstTouch = false;
    /// <summary>
    /// Slot of the seed nearest the pointer when a drag starts; it picks the offset taken from
    /// angleDifferences.
    /// </summary>
    int hasSetFirstTouchIndex = 0;

    List<Xholders> XsToMove = new List<Xholders>();
    List<GridCell> cellsToMove = new List<GridCell>();
    /// <summary>
    /// One offset per slot, in the order cellsToMove is filled. With the pointer in a slot's own
    /// direction the rotation comes out as zero, so slot 0 with the pointer at 90 degrees gives 0.
    /// </summary>
    float[] angleDifferences = new float[] { -90, 0, 90, 180 };
    internal void MStart(XManager xman)
    {
        Lines = GetComponent<RotationLine>();
        Lines.MStart();
        _Xman = xman;
        // One percent of the screen width in pixels; Spin ignores the pointer while it is within
        // four of these from the centre.
        screenWidthPerc = Screen.width * 0.01f;
    }

    internal void BeginRotatingCells(ref XBackground cell)
    {
        Debug.Log("BeginRotatingCells");
        // Stops any unfinished ResetSpinMode left from an earlier rotation before the lists are
        // rebuilt.
        StopAllCoroutines();
        XsToMove.Clear();
        cellsToMove.Clear();
        cellsToMove = new List<GridCell>();
        XsToMove = new List<Xholders>();
            
        
        hasSetFirstTouch = false;
        hasSetFirstTouchIndex = 0;
        cellRotate = cell._RotateLogic;
        LeanTween.cancel(cellRotate.gameObject);
        // The rotator starts at zero, which ResetSpinMode relies on when it maps the final angle
        // to a number of places.
        cellRotate.transform.eulerAngles = Vector3.zero;
        cellRotate._Anim.SetBool("rotating", true);

        // This order fixes each slot index (gridNum) used by angleDifferences, spinParents and the
        // place shift. FindCell can return null, and here a null would throw at the inUse check,
        // so the pressed cell needs all four neighbours.
        cellsToMove.Add(_Xman.FindCell(cell._GridCell.row + 1, cell._GridCell.column));
        cellsToMove.Add(_Xman.FindCell(cell._GridCell.row, cell._GridCell.column + 1));
        cellsToMove.Add(_Xman.FindCell(cell._GridCell.row - 1, cell._GridCell.column));
        cellsToMove.Add(_Xman.FindCell(cell._GridCell.row, cell._GridCell.column - 1));

        int XsInGame = 0;
        for (int i = 0; i < cellsToMove.Count; i++)
        {
            Xholders holder = new Xholders();
            if (cellsToMove[i].inUse == true)
            {
                // Stops tweens on the seed so they don't compete with the per-frame easing.
                LeanTween.cancel(cellsToMove[i]._X_.gameObject);
                
                holder._x = cellsToMove[i]._X_;
                holder.isAvailable = true;
                holder.currentCell = cellsToMove[i];
                holder.gridNum = i;
                XsInGame++;
            }
            else
            {
                holder._x = null;
                holder.isAvailable = false;
                holder.currentCell = null;
                holder.gridNum = i;
            }
            XsToMove.Add(holder);
        }
        X[] _Xs = new X[XsInGame];
        int index = 0;
        for(int i = 0; i < cellsToMove.Count; i++)
        {
            if(cellsToMove[i].inUse == true)
            {
                _Xs[index] = cellsToMove[i]._X_;
                cellsToMove[i]._X_.OpenEyes();
                cellsToMove[i]._X_.seedParentTransform.SetAsLastSibling();
                index++;
            }
        }

        rotateMode = CONTINUEPRESS;
    }

    internal void RotatingUpdate()
    {
        switch (rotateMode)
        {
            case CONTINUEPRESS:
                {
                    CheckHolding();
                    break;
                }
            case SPIN:
                {
                    Spin();
                    break;
                }
            case SETDEGREE:
                {
                    SetTo90();
                    break;
                }
            case NONE:
                {
                    break;
                }
        }
    }

    void Spin()
    {
        
        Vector3 objectPos = Camera.main.WorldToScreenPoint(cellRotate.transform.position);
        
        // Close to the centre the pointer angle is unstable, so rotation pauses there. The grabbed
        // seed is chosen again once the pointer moves back out.
        if(Vector2.Distance(objectPos,Input.mousePosition) > screenWidthPerc * 4)
        {
            
            Vector3 deltaPos = Input.mousePosition - objectPos;
            float angle = Mathf.Atan2(deltaPos.y, deltaPos.x) * Mathf.Rad2Deg;

            if (!hasSetFirstTouch)
            {
                hasSetFirstTouch = true;
                // A seed farther than 1000 pixels is never chosen; if none is closer, the index
                // keeps its previous value.
                float firstDistance = 1000;
                for (int i = 0; i < cellsToMove.Count; i++)
                {
                    if (XsToMove[i].isAvailable)
                    {
                        float distance = Vector2.Distance(Input.mousePosition, Camera.main.WorldToScreenPoint(XsToMove[i]._x.seedParentTransform.position));
                        if (distance < firstDistance)
                        {
                            hasSetFirstTouchIndex = i;
                            firstDistance = distance;
                        }
                    }
                }
            }

            // Example: slot 2 adds 90, so a pointer at -90 degrees gives a target rotation of 0.
            angle += angleDifferences[hasSetFirstTouchIndex];
            Quaternion quat = Quaternion.AngleAxis(angle, Vector3.forward);
            // Slerp eases toward the target each frame instead of snapping to it.
            cellRotate.transform.rotation = Quaternion.Slerp(cellRotate.transform.rotation, quat, Time.deltaTime * speed);
        }
        else
        {
            hasSetFirstTouch = false;
        }
        MoveXsToPosition();
    }


    Quaternion SetQuat;
    void SetTo90()
    {
        MoveXsToPosition();
        cellRotate.transform.rotation = Quaternion.Slerp(cellRotate.transform.rotation, SetQuat, Time.deltaTime * speed);
        MoveXsToPosition();
    }

    void MoveXsToPosition()
    {
        float slerpAmount = speed * Time.deltaTime * 2.5f;
        for (int i = 0; i < XsToMove.Count; i++)
        {
            if(XsToMove[i].isAvailable == true)
            {
                // Each seed follows the spin parent of its original slot, which turns together
                // with the rotator.
                XsToMove[i]._x.seedParentTransform.position = Vector3.Slerp(XsToMove[i]._x.seedParentTransform.position, cellRotate.spinParents[XsToMove[i].gridNum].position, slerpAmount);
            }
        }
    }


    float holdingTime = 0;
    /// <summary>
    /// A release before this time counts as a tap, and EndRotatingCells then looks for the smallest
    /// valid turn.
    /// </summary>
    const float holdingTimeMax = 0.085f;

    void CheckHolding()
    {
        // holdingTime is reset to zero only at the end of ResetSpinMode.
        holdingTime += Time.deltaTime;
        if(holdingTime >= holdingTimeMax)
        {
            rotateMode = SPIN;
        }
    }

    internal bool EndRotatingCellsInProgress = false;
    internal void EndRotatingCells()
    {
        if(holdingTime < holdingTimeMax)
        {
            StartCoroutine(ResetSpinMode(cellRotate,true));
        }
        else
        {
            StartCoroutine(ResetSpinMode(cellRotate));
        }
    }

    IEnumerator ResetSpinMode(CellRotationLogic cellRotate_, bool rotate90 = false)
    {
        EndRotatingCellsInProgress = true;
        Vector3 vec = cellRotate_.transform.eulerAngles;
        if (rotate90)
        {
            vec.z += -90;
        }
        // Rounds each axis to the nearest quarter turn. Example: a z of 263 becomes 270, which
        // means one place below.
        vec.x = Mathf.Round(vec.x / 90) * 90;
        vec.y = Mathf.Round(vec.y / 90) * 90;
        vec.z = Mathf.Round(vec.z / 90) * 90;
        // Maps the final z to a slot shift: 270 is one place, 180 two and 90 three.
        float[] rotatePositions = new float[] { 0, 270, 180, 90 };
        // A z that matches none of these, such as 360 after rounding 355, keeps movePlaces at 0.
        int movePlaces = 0;
        if (vec.z == rotatePositions[0])
        {
            movePlaces = 0;
        }
        else if (vec.z == rotatePositions[1])
        {
            movePlaces = 1;
        }
        else if (vec.z == rotatePositions[2])
        {
            movePlaces = 2;
        }
        else if (vec.z == rotatePositions[3])
        {
            movePlaces = 3;
        }
        bool isAvailableSpin = false;
        // After a drag, a target that not every seed can take sends the rotator back to zero and
        // plays the unavailable animation. A true result has already moved the seeds.
        if (!rotate90)
        {
            isAvailableSpin = CheckMoveSeedsToPlaces(movePlaces);
            if (!isAvailableSpin)
            {
                vec = Vector3.zero;
                cellRotate_._Anim.SetTrigger("unavailable");
            }
        }
        else
        {
            int index = 1;
            
            bool runRotate = false;
            // A tap tries one, two and then three places, and takes the first one that every seed
            // can move to.
            for (; index < 4; index++)
            {
                isAvailableSpin = CheckMoveSeedsToPlaces(index);
                if (isAvailableSpin)
                {
                    runRotate = true;
                    break;
                }
            }
            if (runRotate)
            {
                movePlaces = index;
                vec.z = rotatePositions[index];
            }
            else
            {
                vec = Vector3.zero;
                cellRotate_._Anim.SetTrigger("unavailable");
            }
        }
        SetQuat = Quaternion.Euler(vec);
        rotateMode = SETDEGREE;
        // The angle to the target is compared within 0.54 degrees, so a target of 0 is also met
        // from just below 360.
        yield return new WaitUntil(() => Quaternion.Angle(cellRotate_.transform.rotation, SetQuat) <= 0.54f);
        for (int i = 0; i < XsToMove.Count; i++)
        {
            if (XsToMove[i].isAvailable)
            {
                XsToMove[i]._x.CloseEyes();
            }
        }
        // A short wait if the rotator is already near zero, otherwise a 0.5 second ease back.
        float timeToWait = 0.5f;
        if (Vector3.Distance(cellRotate_.transform.eulerAngles, Vector3.zero) <= 0.5f)
        {
            timeToWait = 0.05f;
        }
        // Mode NONE stops the seeds following the spin parents, so they stay put while the rotator
        // turns back.
        rotateMode = NONE;
        LeanTween.rotate(cellRotate_.gameObject, Vector3.zero, timeToWait).setEase(LeanTweenType.easeOutExpo);
        
        yield return new WaitForSeconds(timeToWait);
        cellRotate_._Anim.SetBool("rotating", false);
        holdingTime = 0;
        // The pressed cell's column and its two neighbours are the columns whose seeds may have
        // changed.
        List<int> colums = new List<int>();
        colums.Add(cellRotate_.GetColumn - 1);
        colums.Add(cellRotate_.GetColumn);
        colums.Add(cellRotate_.GetColumn + 1);
        _Xman._GridRestructure.ManualReorderSeeds(colums, ref cellsToMove);
        _Xman._GridRestructure.ManualReorderBelowOrAboveRotation(cellRotate_.gridCell, true);
        _Xman._Game_.SetGameplayNormal();
        cellsToMove.Clear();
        XsToMove.Clear();
        hasSetFirstTouch = false;
        hasSetFirstTouchIndex = 0;
        // This flag clears last, so callers see the rotation as running until the reordering and
        // the gameplay reset are finished.
        EndRotatingCellsInProgress = false;
    }

    /// <summary>
    /// Shifts each slot forward by movePlaces and wraps past the end, so with 2 places slot 3 goes
    /// to slot 1. If any target fails IsNonTrappedSeedCell it returns false and no cell changes.
    /// Otherwise it first clears the old cell of every moving seed and then assigns each seed its
    /// new cell, so one seed can enter a cell that another is leaving.
    /// </summary>
    bool CheckMoveSeedsToPlaces(int movePlaces)
    {
        List<GridCell> cells = cellsToMove.ToList();
        for (int i = 0; i < cellsToMove.Count; i++)
        {
            int newNum = i + movePlaces;
            if(newNum >= cellsToMove.Count)
            {
                newNum -= cellsToMove.Count;
            }
            Xholders holder = XsToMove[i];
            
            holder.newGridNum = newNum;
            // Xholders is a struct, so the changed copy must be written back into the list.
            XsToMove[i] = holder;
        }
        XsToMove.OrderBy(r => r.newGridNum);
        for (int i = 0; i < XsToMove.Count; i++)
        {
            if(XsToMove[i].isAvailable == true)
            {
                GridCell cell = cells[XsToMove[i].newGridNum];
                if (XManager.IsNonTrappedSeedCell(cell.gridState) == false)
                {
                    return false;
                }
            }
        }
        for (int i = 0; i < XsToMove.Count; i++)
        {
            if (XsToMove[i].isAvailable == true)
            {
                GridCell cell = cells[XsToMove[i].newGridNum];

                XsToMove[i].currentCell.TempReset();
            }
        }
        for (int i = 0; i < XsToMove.Count; i++)
        {
            if (XsToMove[i].isAvailable == true)
            {
                GridCell cell = cells[XsToMove[i].newGridNum];

                XsToMove[i]._x.NewCell(cell);
            }
        }
        return true;
    }

    /// <summary>
    /// A per-slot record holding the seed, whether the slot had one, its starting cell, its slot
    /// index and the slot it will move to.
    /// </summary>
    struct Xholders
    {
        public X _x;
        public bool isAvailable;
        public GridCell currentCell;
        public int gridNum;
        public int newGridNum;
    }
}
