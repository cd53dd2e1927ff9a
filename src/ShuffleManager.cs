/*
 * Splits the grid's segmented cells into connected groups and recolours seed cells so that at
 * least one shape can be placed again. MStart must run first, because every other method reads the
 * grid through _Xman. FindGridSegments or StartResetSegments rebuilds the groups. After a move,
 * CheckSegmentedCells finds each full, enclosed group where no available shape fits and starts
 * ShuffleSegmentActivate on it. SimpleShuffle does the same over the whole grid using only the
 * current shape. Both shuffle coroutines set the shared shuffling flag, and StartResetSegments
 * waits for that flag to clear.
 */
#region 

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using System;

#endregion

public class ShuffleManager : MonoBehaviour {

	/// <summary>
	/// Assigned in MStart; every other method reads the grid, shapes and colours through it.
	/// </summary>
	internal XManager _Xman;

	public PlaySoundChild _Sound;

	[SerializeField]
	private ShapeSwipe _ShapeSwipe;

    /// <summary>
    /// Set to true at the start of either shuffle coroutine and cleared near its end.
    /// StartResetSegments waits until it is false.
    /// </summary>
    internal bool shuffling;

	/// <summary>
	/// Incremented once per shuffle of either kind and reset to zero by EndLevel.
	/// </summary>
	internal int numberOfShuffles;

    [SerializeField]
    private RoundManager _Rm;

    [SerializeField]
    private RoundManagerChecks _RMC;

    /// <summary>
    /// One connected group of segmented cells, filled by AddSegmentCell while ResetSetSegments
    /// walks the grid.
    /// </summary>
    [Serializable]
	public class GridShuffleSegments
	{
		public int groupId;
		public List<GridCell> newCellsToAdd;

        /// <summary>
        /// Stays true unless the group is offered a segment-2 cell whose background is in hide
        /// mode. CheckSegmentedCells shuffles only groups where this is still true.
        /// </summary>
        public bool capsuled = true;


        /// <summary>
        /// Both counts start at -1, which no real count can equal, so the first CheckIsFull call
        /// always reaches the fullness test.
        /// </summary>
        private int cellsInUse = -1;
        private int deltaCellsInUse = -1;

        public GridShuffleSegments()
		{
			newCellsToAdd = new List<GridCell>();
		}

		/// <summary>
		/// A hidden segment-2 cell is not stored; it only clears capsuled. A group whose cells are
		/// all like that keeps an empty list.
		/// </summary>
		internal void AddNewCell(GridCell cell)
		{
            if (cell.segmentNumber == 2 && cell.backgroundScript.cellHideMode == XBackground.CellHideMode.hide)
            {
                capsuled = false;
            }
            else
            {
                newCellsToAdd.Add(cell);
            }
		}

		/// <summary>
		/// Counts the in-use cells and reports the group full only when all of them are in use. If
		/// the count has not changed since the last call and the group is not full, it returns
		/// false early without storing anything. Example: 5 cells with 3 in use store 3 and return
		/// false. A repeat call with 3 returns early. Once all 5 are in use, every call returns
		/// true. An empty list counts 0 &gt;= 0, so it reports full.
		/// </summary>
		internal bool CheckIsFull()
		{
            int count = 0;
            for (int g = 0; g < newCellsToAdd.Count; g++)
            {
                if (newCellsToAdd[g].inUse)
                {
                    count++;
                }
            }
            cellsInUse = count;

            if (cellsInUse == deltaCellsInUse && cellsInUse != newCellsToAdd.Count)
            {
                return false;
            }
            else
            {
                deltaCellsInUse = cellsInUse;
            }

            if (count >= newCellsToAdd.Count)
            {

                return true;
            }
			else
			{
				return false;
			}

		}
	}
		
	/// <summary>
	/// Rebuilt by ResetSetSegments. Groups are numbered from 0 with no gaps, so each index equals
	/// that group's groupId.
	/// </summary>
	public List<GridShuffleSegments> gridSegments = new List<GridShuffleSegments>();
	/// <summary>
	/// Cells whose level segment value is positive. StartResetSegments prunes cells that no longer
	/// accept a seed drop.
	/// </summary>
	List<GridCell> allSegmentCellsStatic = new List<GridCell>();

	public class AllCellsHolder
	{
		public GridCell cell;
		public int groupId = -1;
	}

	internal void MStart(XManager xman)
	{
		_Xman = xman;
	}

	/// <summary>
	/// Asks the level data for each cell's segment value by column and row, and writes positive
	/// values onto the cell.
	/// </summary>
	internal void FindGridSegments()
	{
		gridSegments.Clear();
		allSegmentCellsStatic.Clear();
		int segId;
		for (int g = 0; g < _Xman.GridCells.Count; g++)
		{
			segId = _Xman._GridLevel._LevelSegmentVal(_Xman.GridCells[g].column, _Xman.GridCells[g].row);
            if (segId > 0)
            {
                allSegmentCellsStatic.Add(_Xman.GridCells[g]);
                _Xman.GridCells[g].segmentNumber = segId;
            }
		}

        // ResetSetSegments leaves no segments for an empty list.
        if (allSegmentCellsStatic.Count > 0)
        {
            ResetSetSegments();
        }
    }

    /// <summary>
    /// Waits for any running shuffle to finish before pruning and rebuilding the groups.
    /// </summary>
    internal IEnumerator StartResetSegments()
    {
        yield return new WaitUntil(() => !shuffling);
        if (allSegmentCellsStatic.Count > 0)
        {
            for (int i = 0; i < allSegmentCellsStatic.Count; i++)
            {
                if (!XManager.IsSeedDropAvailable(allSegmentCellsStatic[i].gridState))
                {
                    // Stepping i back after RemoveAt makes the loop check the element that shifted
                    // into slot i.
                    allSegmentCellsStatic.RemoveAt(i);
                    i--;
                }
            }
            ResetSetSegments();
        }

        yield return null;
    }

    /// <summary>
    /// A depth-first walk over a copy of the cell list, so the stored list is left intact. From the
    /// current cell it tries left, right, up and then down. It steps into the first neighbour that
    /// is still unvisited and accepts a seed drop, pushing the current cell onto the stack. At a
    /// dead end it pops back. When the stack is empty, the next remaining cell starts a new group.
    /// Example: cells A and B side by side plus a lone C give A and B group 0 and C group 1.
    /// </summary>
    private void ResetSetSegments()
    {
        gridSegments.Clear();
        List<GridCell> allCells = allSegmentCellsStatic.ToList();
        if (allCells.Count == 0)
        {
            return;
        }
        GridCell newCurrentCell = allCells[0];
        // The first cell of the first group is added without a seed-drop check.
        AddSegmentCell(newCurrentCell, 0);

        int currentOrder = 0;
        Stack<GridCell> backTracking = new Stack<GridCell>();
        bool complete = false;
        while (!complete)
        {
            GridCell neighbourCell = _ShapeSwipe.GetNeighboursByDir(newCurrentCell, ShapeManager.direction.left);
            if (neighbourCell != null && allCells.Contains(neighbourCell) && XManager.IsSeedDropAvailable(neighbourCell.gridState))
            {
                backTracking.Push(newCurrentCell);
                // Removing the cell before leaving it stops the walk from entering it again later.
                allCells.Remove(newCurrentCell);
                newCurrentCell = neighbourCell;
                AddSegmentCell(newCurrentCell, currentOrder);
                continue;
            }

            neighbourCell = _ShapeSwipe.GetNeighboursByDir(newCurrentCell, ShapeManager.direction.right);
            if (neighbourCell != null && allCells.Contains(neighbourCell) && XManager.IsSeedDropAvailable(neighbourCell.gridState))
            {
                backTracking.Push(newCurrentCell);
                allCells.Remove(newCurrentCell);
                newCurrentCell = neighbourCell;
                AddSegmentCell(newCurrentCell, currentOrder);
                continue;
            }

            neighbourCell = _ShapeSwipe.GetNeighboursByDir(newCurrentCell, ShapeManager.direction.up);
            if (neighbourCell != null && allCells.Contains(neighbourCell) && XManager.IsSeedDropAvailable(neighbourCell.gridState))
            {
                backTracking.Push(newCurrentCell);
                allCells.Remove(newCurrentCell);
                newCurrentCell = neighbourCell;
                AddSegmentCell(newCurrentCell, currentOrder);
                continue;
            }

            neighbourCell = _ShapeSwipe.GetNeighboursByDir(newCurrentCell, ShapeManager.direction.down);
            if (neighbourCell != null && allCells.Contains(neighbourCell) && XManager.IsSeedDropAvailable(neighbourCell.gridState))
            {
                backTracking.Push(newCurrentCell);
                allCells.Remove(newCurrentCell);
                newCurrentCell = neighbourCell;
                AddSegmentCell(newCurrentCell, currentOrder);
                continue;
            }

            //END OF LOOP
            if (allCells.Contains(newCurrentCell))
            {
                allCells.Remove(newCurrentCell);
            }
            if (backTracking.Count == 0)
            {
                if (allCells.Count > 0)
                {
                    currentOrder++;
                    newCurrentCell = allCells[0];
                    AddSegmentCell(newCurrentCell, currentOrder);

                    // The new group's first cell is removed straight away so that its neighbours
                    // cannot step back into it.
                    backTracking.Push(newCurrentCell);
                    allCells.Remove(newCurrentCell);
                    continue;

                }
                else
                {
                    complete = true;
                    break;
                }
            }
            newCurrentCell = backTracking.Pop();
            continue;
        }
    }

	/// <summary>
	/// Creates the group the first time an order number appears. This relies on order numbers
	/// rising by one, so that currentOrder always equals the count when it is new. The cell is
	/// marked isSegmented even when AddNewCell does not store it.
	/// </summary>
	void AddSegmentCell(GridCell currentCell, int currentOrder)
	{
		currentCell.isSegmented = true;
		if (gridSegments.Count <= currentOrder)
		{
			GridShuffleSegments newShuffle = new GridShuffleSegments();
			newShuffle.AddNewCell(currentCell);
			newShuffle.groupId = currentOrder;
			gridSegments.Add(newShuffle);
		}
		else
		{
			gridSegments[currentOrder].AddNewCell(currentCell);
		}
	}


	/// <summary>
	/// Assumes row-major numbering: a cell's left and right neighbours are one index apart and its
	/// up and down neighbours are one row width apart. Example: with 5 columns, cell 7 (row 1,
	/// column 2) gives 6, 8, 2 and 12. Edge cells return fewer neighbours, and a corner cell
	/// returns two.
	/// </summary>
	internal List<GridCell> GetNeighbours(GridCell currentCell)
	{
		List<GridCell> adjacentCells = new List<GridCell>();

		//LEFT
		if (currentCell.column - 1 >= 0)
		{
			adjacentCells.Add(_Xman.GridCells[currentCell.cellNum - 1]);
		}
		//RIGHT
		if (currentCell.column + 1 < _Xman.numberOfColums)
		{
			adjacentCells.Add(_Xman.GridCells[currentCell.cellNum + 1]);
		}
		//UP
		if (currentCell.row - 1 >= 0)
		{
			adjacentCells.Add(_Xman.GridCells[currentCell.cellNum - _Xman.numberOfColums]);
		}
		//DOWN
		if (currentCell.row + 1 < _Xman.numberOfRows)
		{
			adjacentCells.Add(_Xman.GridCells[currentCell.cellNum + _Xman.numberOfColums]);
		}

		return adjacentCells;
	}

	/// <summary>
	/// Pressing Space starts a whole-grid SimpleShuffle.
	/// </summary>
	internal void MUpdate()
	{
		//DEBUG
		if (Input.GetKeyDown(KeyCode.Space))
		{
			Debug.Log("Space pressed");
			StartCoroutine(SimpleShuffle());
		}
	}

	/// <summary>
	/// Shuffles one group. It finds one shape placement inside the group, gives random colours to
	/// the other seeds there, and then gives all the placement's cells a single colour so that the
	/// shape becomes matchable.
	/// </summary>
	IEnumerator ShuffleSegmentActivate(GridShuffleSegments segment)
	{
		shuffling = true;
        numberOfShuffles++;
        _Xman._ShapeManager_._ShapeSwipe_.ResetShapeSwipping(false);
        SoundController.SetMusicLowPass();

        List<List<GridCell>> availableGridSpaces = new List<List<GridCell>>();
		

		yield return new WaitForSeconds(0.1f);

		//Get the segment cells to check for available grid spaces
		List<GridCell> collectedCells = segment.newCellsToAdd.Where(r => r.inUse).ToList();

		//STARTING FROM NEWEST SHAPE //AND MOVING THROUGH OLDER AVAILABLE
		bool found = false;
		// The current shape is moved to the front so that it is tried first, followed by the other
		// available shapes in their stored order.
		List<int> shapesToLookFor = _Xman._ShapeManager_.AvailableShapes.ToList();
		shapesToLookFor.Remove(_Xman._ShapeManager_.ShapeNum);
		shapesToLookFor.Insert(0, _Xman._ShapeManager_.ShapeNum);
		int index = 0;
		// Stops at the first shape with any placement, or after trying every shape with none
		// found.
		while (!found)
		{
			FindGridToReShuffle(collectedCells, ref availableGridSpaces, _Xman._ShapeManager_._Shapes_[shapesToLookFor[index]]);
			index++;
			if (availableGridSpaces.Count > 0)
			{
				found = true;
			}
			else if (index >= shapesToLookFor.Count)
			{
				found = true;
			}
		}

		//Pick from one of the available Spaces
		List<GridCell> pickedShape = new List<GridCell>();
		List<GridCell> availableXs = new List<GridCell>();
		if (availableGridSpaces.Count > 0)
		{
			// FindGridToReShuffle puts ice-free placements before ice ones, so entry 0 is ice-free
			// whenever any ice-free placement exists.
			pickedShape = availableGridSpaces[0]; //one to be used
            availableXs = PickRandomSeeds(collectedCells, ref pickedShape);
		}
		else
		{
			Debug.LogError("CANT FIND CELLS");
		}
			
		//Then change Colour fo Xs
		_Sound.PlayClip(11);
		// Each recolour runs as its own coroutine, started 0.05 s apart.
		for (int i = 0; i < availableXs.Count; i++)
		{
			StartCoroutine(ChangeColourOfX(availableXs[i]._X_, -1));
			yield return new WaitForSeconds(0.05f);
		}


		//Create new Xs if need be And Change Colour Toooo
		int randomColour = 0;
        // When the placement includes an ice cell, that cell's colour is reused so all the
        // placement's cells match it. Otherwise a random colour is used.
        int hasIce_Colour = GetColourIfIceBlock(ref pickedShape);
        if (hasIce_Colour < 0)
        {
            randomColour = _Xman.RandomColour();
        }
        else
        {
            randomColour = hasIce_Colour;
        }
        for (int i = 0; i < pickedShape.Count; i++)
		{
			// Empty or unused cells get a spare X. It starts at zero scale and plays its Intro
			// animation before being recoloured along with the rest.
			if (pickedShape[i]._X_ == null || !pickedShape[i].inUse) //if null or not inuse, look for new X
			{
				Debug.Log(pickedShape[i].cellNum + "FOUND NULL X");
				X newX = _Xman.FindNextAvailableX();
                newX.transform.localScale = Vector3.zero;
                newX.gameObject.SetActive(true);
                newX._Animator.SetTrigger("Intro");
                newX.colourX = randomColour;
                newX.transform.position = pickedShape[i].cellPosition;
				newX.NewCell(pickedShape[i]);
			}
			StartCoroutine(ChangeColourOfX(pickedShape[i]._X_, randomColour));
			yield return new WaitForSeconds(0.05f);
		}
		
		// Both follow-up checks are called by method name after a delay.
		_Xman.Invoke("GetShapeToHint", 1.5f);

		// Cleared while the last ChangeColourOfX coroutines may still be inside their 0.6 s wait.
		shuffling = false;
		_RMC.Invoke("CheckShapeCount", 0.5f);
		yield return null;
    }

    private int GetColourIfIceBlock(ref List<GridCell> pickedShape)
    {
        for (int i = 0; i < pickedShape.Count; i++)
        {
            if (XManager.IsIceBlock(pickedShape[i].gridState))
            {
                return pickedShape[i].colourX;
            }
        }
        return -1;
    }

    /// <summary>
    /// Shuffles the whole grid for the current shape only, after a 2 s pause.
    /// </summary>
    internal IEnumerator SimpleShuffle()
	{
        shuffling = true;
        numberOfShuffles++;
        _Xman._ShapeManager_._ShapeSwipe_.ResetShapeSwipping(false);
        SoundController.SetMusicLowPass();

        List<List<GridCell>> shapes = new List<List<GridCell>>();
		yield return new WaitForSeconds(2f);
        ((RuyaInGame)_Rm._Ruya[1]).Shuffle();
        // Passes -1 to the swipe counter on the round checks before the search starts.
        _RMC._SwipeCounter.UpdateValue(-1, true, 0.11f, _Xman.roundRewarding);

		FindGridToReShuffle(_Xman.GridCells, ref shapes, _Xman._ShapeManager_.CurrentShape);

		//Then change Colour fo Xs
		List<GridCell> availableXs = new List<GridCell>();
		List<GridCell> pickedShape = new List<GridCell>();
		if (shapes.Count > 0)
		{
			//Pick Shape with No Ice
			int index = 0;
			bool complete = false;
			// Takes the first placement without ice. If every placement has ice, the index stops
			// at the last one.
			while (!complete)
            {
                if (!ShapeContainsIce(shapes[index]))
                {
                    complete = true;
                }
                else if (index < shapes.Count - 1)
                {
                    index++;
                }
                else
                {
                    complete = true;
                }
            }
            pickedShape = shapes[index];




            availableXs = PickRandomSeeds(_Xman.GridCells, ref pickedShape);
		}
		else
		{
			Debug.LogError("CANT FIND CELLS");
		}

		_Sound.PlayClip(11);
		for (int i = 0; i < availableXs.Count; i++)
		{
			StartCoroutine(ChangeColourOfX(availableXs[i]._X_, -1));
			yield return new WaitForSeconds(0.05f);
		}

		//Create new Xs if need be And Change Colour Toooo
		int randomColour = 0;
        int hasIce_Colour = GetColourIfIceBlock(ref pickedShape);
        if (hasIce_Colour < 0)
        {
            randomColour = _Xman.RandomColour();
        }
        else
        {
            randomColour = hasIce_Colour;
        }
        for (int i = 0; i < pickedShape.Count; i++)
		{
			if (pickedShape[i]._X_ == null || !pickedShape[i].inUse) //if null or not inuse, look for new X
			{
				Debug.Log(pickedShape[i].cellNum + "FOUND NULL X");
				X newX = _Xman.FindNextAvailableX();
				newX.transform.localScale = Vector3.zero;
				newX.gameObject.SetActive(true);
				newX._Animator.SetTrigger("Intro");
				newX.colourX = randomColour;
				newX.transform.position = pickedShape[i].cellPosition;
				newX.NewCell(pickedShape[i]);
			}
			StartCoroutine(ChangeColourOfX(pickedShape[i]._X_, randomColour));
			yield return new WaitForSeconds(0.05f);
		}

		_Xman.Invoke("GetShapeToHint", 1.5f);
		shuffling = false;
		_RMC.Invoke("CheckShapeCount", 0.5f);
        // Rechecks the groups afterwards, which may start a group shuffle as well.
        CheckSegmentedCells();
		yield return null;
	}

    private bool ShapeContainsIce(List<GridCell> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (XManager.IsIceBlock(list[i].gridState))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For each full group, looks for any available shape that fits within the group's own cells.
    /// The lowest-value shape is tried first.
    /// </summary>
    internal void CheckSegmentedCells()
	{
		for (int i = 0; i < gridSegments.Count; i++)
		{
			if (gridSegments[i].CheckIsFull())
            {
                //Do a check similar to
                //SHAPE HINT
                //CHECK IF NEW SHAPE SEGMENT EXISTS
                //chHECK IF THE LOWEST SHAPE EXISTS
                List<List<GridCell>> availableGridSpaces = new List<List<GridCell>>();
                bool foundShape = false;
                List<int> shapesToLookFor = _Xman._ShapeManager_.AvailableShapes.ToList();
                int lowestShape = _Xman._ShapeManager_.GetLowestValue;
                // Sorting on a true/false key in descending order puts the lowest shape first and
                // keeps the others in order. Example: [3,1,4] with lowest 1 becomes [1,3,4].
                shapesToLookFor = shapesToLookFor.OrderByDescending(r => r == lowestShape).ToList();
                int index2 = 0;
                while (!foundShape)
                {
                    availableGridSpaces = _Xman.FindAvailableShapes(ref availableGridSpaces, true, gridSegments[i].newCellsToAdd, _Xman._ShapeManager_._Shapes_[shapesToLookFor[index2]]);
                    index2++;
                    if (availableGridSpaces.Count > 0)
                    {
                        foundShape = true;
                    }
                    else if (index2 >= shapesToLookFor.Count)
                    {
                        foundShape = true;
                    }
                }

                // Only a group with no fitting shape that is still capsuled is shuffled.
                if (availableGridSpaces.Count <= 0 && gridSegments[i].capsuled)
                {
                    StartCoroutine(ShuffleSegmentActivate(gridSegments[i]));
                }
			}
		}
	}

	/// <summary>
	/// A colour of -1 means pick a random one. The new colour is written to both the X and its cell
	/// after 0.6 s in shuffle mode.
	/// </summary>
	IEnumerator ChangeColourOfX(X x_, int col = -1)
	{
		if (col == -1)
		{
			col = _Xman.RandomColour();
		}
		x_.ShuffleMode(true);
		yield return new WaitForSeconds(0.6f);
		x_.SetCritterLayer(col);
		x_.colourX = col;
		x_.Cell.colourX = col;
		x_.ShuffleMode(false);
		yield return null;
	}

	/// <summary>
	/// Returns, in list order, the in-use, non-trapped seed cells that are not part of the chosen
	/// placement.
	/// </summary>
	List<GridCell> PickRandomSeeds(List<GridCell> gridCells, ref List<GridCell> pickedShape)
	{
		List<GridCell> availableSeeds = new List<GridCell>();

		for (int i = 0; i < gridCells.Count; i++)
		{
			if (gridCells[i].inUse && XManager.IsNonTrappedSeedCell(gridCells[i].gridState) && !pickedShape.Contains(gridCells[i]))
			{
				availableSeeds.Add(gridCells[i]);
			}
		}

		return availableSeeds;
	}

	/// <summary>
	/// For each usable start cell, tries each swipe combination by stepping from the last cell
	/// gathered. A step that returns null resets to the start cell and moves on to the next
	/// combination. Once lowestShapeNumSwipes + 1 cells are gathered, the placement is recorded and
	/// the search moves to the next start cell. Example: a value of 2 needs the start cell plus two
	/// steps. At most one placement is recorded per start cell.
	/// </summary>
	void FindGridToReShuffle(List<GridCell> cellsToLookThrough, ref List<List<GridCell>> availableGridSpaces, Shape shapeToFind)
	{
		GridCell currentGrid = null;
		bool found = false;
		List<GridCell> shapeGrid = new List<GridCell>();
		int icePlacementCount = 0; //last ones in array are higher distance from grids

		for (int i = 0; i < cellsToLookThrough.Count; i++)
		{
			shapeGrid.Clear();

			if (_Xman.CheckCellIsAnAvailableType_AndInUse(cellsToLookThrough[i], false, true))
			{
				if (!cellsToLookThrough[i].inUse)
                {
                    continue;

                }
				
				shapeGrid.Add(cellsToLookThrough[i]);
				found = false;
				for (int j = 0; j < shapeToFind.numberOfCombination; j++)
                {
                    bool foundIce = false;
                    for (int p = 0; p < shapeToFind.combinationLength[0]; p++)
                    {
						//The new cell is changed and onlya dded if it passes check
						currentGrid = _Xman.FindCellReShuffleViaDir(shapeGrid[shapeGrid.Count - 1], shapeToFind.swipeCombination[j, p], availableGridSpaces.Count, true);
						if (currentGrid != null)
						{
                            if (!foundIce)
                            {
                                foundIce = XManager.IsIceBlock(currentGrid.gridState);
                            }

                            shapeGrid.Add(currentGrid);
							currentGrid = null;

							if (shapeGrid.Count >= shapeToFind.lowestShapeNumSwipes + 1) //check if it meets the lowest requirement
							{
								
								found = true; //break out of this //if complete
								List<GridCell> gridToAdd = new List<GridCell>();
								gridToAdd = shapeGrid.ToList();
                                if (!foundIce)
                                {
                                    int last = availableGridSpaces.Count;
                                    // Ice-free placements go to a random slot before the ice ones.
                                    // Example: 3 ice-free and 2 ice placements give Range(0, 4),
                                    // so slots 0 to 3, because the upper bound is excluded.
                                    int random = UnityEngine.Random.Range(0, last - icePlacementCount + 1);
                                    // Ice-free placements are inserted at random positions but
                                    // always ahead of every ice placement.
                                    availableGridSpaces.Insert(random, gridToAdd);
                                }
                                else
                                {
                                    int last = availableGridSpaces.Count;
                                    // Ice placements are appended at the end and counted, which
                                    // keeps them behind the ice-free ones.
                                    availableGridSpaces.Insert(last, gridToAdd);
                                    icePlacementCount++;
                                }
								break; //move onto the next cell since we already found a complete shape
							}
						}
						else
						{
							// Keeps only the start cell so the next combination begins from it
							// again.
							shapeGrid.RemoveRange(1, shapeGrid.Count - 1); //keep the first one and remove the rest to start over again	
							break;
						}

						if (found)
						{
							break;
						}
					}
					if (found)
					{
						break;
					}

					//else check next swipe
					shapeGrid.RemoveRange(1, shapeGrid.Count - 1);
				}
			}
		}
	}

    internal void EndLevel()
    {
        numberOfShuffles = 0;
    }
}
