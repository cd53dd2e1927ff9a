/*
 * Rebuilds columns of the seed grid after a shape is swiped or a seed slides off a slide tile.
 * ShapeFound sorts the swiped cells into bubble, ice and plain groups. For each affected column it
 * pops ice, classifies cells with DefineAndOrderCells, pops bubbles, removes swiped seeds and
 * drops the rest through SetNewDestinations and ReOrderSeeds, with a shared removeTime staggering
 * the animations. CheckSlides then moves at most one seed per pass across a slide tile, and the
 * two ManualReorder methods re-run the drop on chosen columns and restart that check. The
 * checkingSlides flags and the slidingXs list are shared between overlapping slide checks, and
 * MStart must run before anything else.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GridRestructure : MonoBehaviour {

    private XManager _Xman;
    private ShuffleManager _ShuffleMan;
    public PlaySoundChild _Sound;

    /// <summary>
    /// Tween curve and duration for seeds dropping in ReOrderSeeds; the slide pair below is used by
    /// CheckSlides.
    /// </summary>
    public LeanTweenType xDropTweenType;
    public LeanTweenType xSlideTweenType;
    public float tweenDuration;
    public float slideTweenDuration;

    [SerializeField]
	private RoundManagerChecks _RMC;
    [SerializeField]
    private Goal _Goal;
    [SerializeField]
    private RuyaInGame _RuyaInGame;
    [SerializeField]
    private Score _Score;

    /// <summary>
    /// True from the start of a CheckSlides pass until a pass finishes with no seed left sliding.
    /// ShapeFound and non-bypass checks wait for it to clear, and a pass that hands over to a
    /// reorder leaves it set.
    /// </summary>
    internal bool checkingSlides;
    /// <summary>
    /// True while a CheckSlides body runs. A pass that finds it set again after its two
    /// end-of-frame waits knows another check has started, and skips hiding the no-interaction
    /// state.
    /// </summary>
    internal bool checkingSlidesInProgress;
    /// <summary>
    /// Seeds currently mid-slide; CheckSlides skips any seed listed here, so one seed is not slid
    /// twice at once.
    /// </summary>
    private List<X> slidingXs = new List<X>();

    /// <summary>
    /// These arrays and seedStatueColliders are indexed by a seed's colourX in SwipedCellActions,
    /// so each needs an entry for every colour in play.
    /// </summary>
    public Material[] spiritSeedMat;
    public Color[] spiritSeedCol;

    public SpiritCollider[] seedStatueColliders;
    public Transform bubbleTempParent;

    private Game _Game { get { return _Xman._Game_; } }

    /// <summary>
    /// Start.
    /// </summary>
    internal void MStart(XManager xman, ShuffleManager SM) {
    _Xman = xman;
    _ShuffleMan = SM;
    }

    /// <summary>
    /// Handles a swiped shape: pops bubbles and ice, removes seeds and drops the rest.
    /// </summary>
    public IEnumerator ShapeFound(List<GridCell> CellCombination, bool fromSwiping) {

        // Swiped cells are split into bubble cells, ice cells, and plain cells to clear
        // (_cellComb); ice cells other than Glass_01 also join _cellComb.
        List<GridCell> _cellComb = new List<GridCell>();
        List<GridCell> _bubbleCells = new List<GridCell>();
        List<GridCell> _iceBlocks = new List<GridCell>();
        // Shared delay in seconds that each pop or removal adds to, so animations in a column play
        // one after another; IceBlockCellLogic resets it to 0 for every column.
        float removeTime = 0.01f;

        _cellComb.Sort(delegate(GridCell s1, GridCell s2) {
          return s1.row.CompareTo(s2.row);
        });

        List<int> columns = new List<int>();

        // Cells with no seed are removed from the caller's own list, and i steps back so the next
        // cell is not skipped; the Contains checks ignore duplicates.
        for (int i = 0; i < CellCombination.Count; i++) {
            if (CellCombination[i]._X_ != null) {
                if (CellCombination[i]._X_.isGoingToHaveBubble || CellCombination[i]._X_.hasBubble) {
                    if (!_bubbleCells.Contains(CellCombination[i])) {
                        _bubbleCells.Add(CellCombination[i]);
                        CellCombination[i].beenSwiped = true;
                    }
                }else if (XManager.IsIceBlock(CellCombination[i].gridState)) {
                    if (!_iceBlocks.Contains(CellCombination[i])) {
                        _iceBlocks.Add(CellCombination[i]);
                        // Glass_01 cells are only marked swiped here and are not queued for
                        // removal.
                        if (CellCombination[i].gridState != (int)XManager.GridStateNumbers.Glass_01) {
                            if (!_cellComb.Contains(CellCombination[i])) {
                                _cellComb.Add(CellCombination[i]);
                            }
                        } else {
                            CellCombination[i].beenSwiped = true;
                        }
                    }
                }else if (!_cellComb.Contains(CellCombination[i])) {
                    _cellComb.Add(CellCombination[i]);
                }
            } else {
                CellCombination.RemoveAt(i);
                i--;
            }
        }

        // Row order sets the order in which bubbles and ice pop within a column, since removeTime
        // grows in list order.
        _bubbleCells.Sort(delegate(GridCell s1, GridCell s2) {
            return s1.row.CompareTo(s2.row);
        });
        _iceBlocks.Sort(delegate(GridCell s1, GridCell s2) {
            return s1.row.CompareTo(s2.row);
        });

        // Setting beenSwiped is what makes DefineAndOrderCells put these cells in the swiped group
        // later.
        foreach (GridCell cell in _cellComb) {
            cell.beenSwiped = true;
            columns.Add(cell.column);
        }

        foreach (GridCell cell in _bubbleCells) {
            columns.Add(cell.column);
        }
        foreach (GridCell cell in _iceBlocks) {
            columns.Add(cell.column);
        }

        // Each affected column appears once, so it is processed only once below.
        columns = columns.Distinct().ToList();

        _Xman._gridShake.PlayShake();




        List<GridCell> unswipedCells = new List<GridCell>();
        List<GridCell> swipedCells = new List<GridCell>();
        List<GridCell> allCellsInColum = new List<GridCell>();
        List<X> unswipedXs = new List<X>();

        List<int> nonDropLocations = new List<int>();
        List<int> newDestinations = new List<int>();
        List<GridCell> colSegments = new List<GridCell>();

        // Per column the order matters: ice pops first and resets removeTime, cells are classified
        // using the updated ice states, bubbles pop from delay 0, swiped seeds are removed after
        // them, and falling seeds get the final removeTime as their start delay.
        for (int c = 0; c < columns.Count; c++) {
            allCellsInColum.Clear();
            GetAllCellsInColumns(ref allCellsInColum, columns[c]);

            unswipedCells.Clear();
            swipedCells.Clear();
            unswipedXs.Clear();
            nonDropLocations.Clear();

            IceBlockCellLogic(ref _iceBlocks, ref removeTime, columns[c]);

            DefineAndOrderCells(ref allCellsInColum, columns[c], ref unswipedCells, ref unswipedXs, ref swipedCells, ref nonDropLocations);
            newDestinations.Clear();
            // colSegments receives one cell per run of swiped cells in this column that is split
            // by ice; the loop below empties it again.
            FindCellThatsNotIce(columns[c], CellCombination, ref colSegments);

            BubbleCellLogic(ref _bubbleCells, ref removeTime, columns[c]);

            SwipedCellActions(ref swipedCells, ref removeTime, ref fromSwiping, columns[c], ref _bubbleCells);

            // s++, s-- leaves s at 0, so each pass handles the first segment and removes it,
            // running once per segment. A fresh copy of unswipedXs is used each time because
            // SetNewDestinations removes entries from the list it is given.
            for (int s = 0; s < colSegments.Count; s++, s--) {
                List<X> unswipedXsCopy = unswipedXs.ToList();
                SetNewDestinations(ref newDestinations, ref allCellsInColum, ref unswipedXsCopy, columns[c], ref nonDropLocations, ref swipedCells, ref CellCombination, colSegments[s]);
                ReOrderSeeds(ref unswipedXsCopy, ref newDestinations, ref removeTime, columns[c]);
                colSegments.RemoveAt(s);
            }
        }



        // Runs a slide check now that seeds have dropped, and waits for that pass to finish.
        yield return StartCoroutine(CheckSlides());

        _RuyaInGame.PoppedBubble(_bubbleCells.Count);

        // A pass that handed over to a reorder leaves checkingSlides set, so this waits until the
        // follow-up checks clear it.
        yield return new WaitUntil(() => checkingSlides == false);

        // Popped bubbles or ice change which cells are open, so first cells and player locations
        // are recalculated.
        if (_bubbleCells.Count > 0 || _iceBlocks.Count > 0) {
            _Xman.FindAllFirstCells();
            _Xman.CheckAnyPlayerLocations();
        }
        yield return null;
    }

    /// <summary>
    /// Does the actual sliding of the slide.
    /// </summary>
    internal IEnumerator CheckSlides(bool byPass = false) {

        // Set before the wait, so a pass that is still waiting counts as in progress for another
        // pass's end-of-frame test.
        checkingSlidesInProgress = true;

        // byPass lets a reorder-triggered check start while checkingSlides is still held by the
        // pass that triggered it.
        if (!byPass) {
            yield return new WaitUntil(() => checkingSlides == false);
        }

        checkingSlidesInProgress = true;
        checkingSlides = true;
        List<int> colums = new List<int>();
        GridCell cellToSlideTo = null;
        GridCell slide = null;
        X xScipt = null;

        bool completedSlideCheck = true;

        // For each slide tile, looks at the cell at row + 1 in the same column for a free-standing
        // seed that is not already sliding.
        for (int i = 0; i < _Xman._slides.Count; i++) {

                GridCell cell = _Xman.FindCell(_Xman._slides[i].row + 1, _Xman._slides[i].column);

                if (cell != null && cell.inUse && !slidingXs.Contains(cell._X_) && XManager.IsNonTrappedSeedCell(cell.gridState)) {
                    xScipt = cell._X_;
                    // Waits until the seed is no longer set to the launcher before moving it.
                    yield return new WaitUntil(() => xScipt.SnapScript_.isSetToLauncher == false);
                    // Slide_Left gives -1 and Slide_Right gives +1; any other state leaves 0, so
                    // the target becomes the slide cell itself.
                    int cellLeftOrRight = 0;
                    if (_Xman._slides[i].gridState ==  (int)XManager.GridStateNumbers.Slide_Left) {
                        cellLeftOrRight = -1;
                    } else if (_Xman._slides[i].gridState == (int)XManager.GridStateNumbers.Slide_Right) {
                        cellLeftOrRight = 1;
                    }
                    cellToSlideTo = _Xman.FindCell(_Xman._slides[i].row, _Xman._slides[i].column + cellLeftOrRight);

                    // Only an empty seed cell beside the slide can receive the seed; otherwise the
                    // loop goes on to the next slide.
                    if (cellToSlideTo != null && XManager.IsNonTrappedSeedCell(cellToSlideTo.gridState) && cellToSlideTo.inUse == false) {

                        bool reOrder = false;
                        // The target column stays listed in _ColsActiveInSliding for the length of
                        // the slide and is removed below.
                        _Xman._ColsActiveInSliding.Add(cellToSlideTo.column);
                        _Sound.PlayClip(10);
                        slidingXs.Add(xScipt);
                        XSnapPosition xSnap = xScipt.GetComponent<XSnapPosition>();

                        // After this pause the source cell is checked again; if it is empty by
                        // then, nothing moves and the pass ends with completedSlideCheck still
                        // true.
                        yield return new WaitForSeconds(0.25f);

                        if (cell.inUse) {
                            reOrder = true;
                            colums.Add(cell.column);
                            colums.Add(cellToSlideTo.column);
                            slide = _Xman._slides[i];
                            // Another seed may have taken the cell during the pause; the one added
                            // above leaves the list before xScipt names the new one.
                            slidingXs.Remove(xScipt);
                            xScipt = cell._X_;
                            // The old cell is reset before the seed is assigned to the target, and
                            // running tweens on the seed are cancelled before the slide tween
                            // starts.
                            cell.TempReset();
                            xScipt.NewCell(cellToSlideTo);
                            xScipt.seedParentTransform.SetAsLastSibling();
                            slide.BackgroundScript.ActivateSlide();
                            LeanTween.cancel(xSnap.gameObject);
                            xSnap.MoveToNewTarget(cellToSlideTo.background, xSlideTweenType, slideTweenDuration, 0);
                            // With a tween running, the vacated cell's column is refilled after
                            // 70% of the slide, e.g. 0.35 s for a slideTweenDuration of 0.5; false
                            // makes the reorder start from the slide's row + 1, the cell just
                            // vacated.
                            if (xScipt.SnapScript_.MovingTween != null) {
                                yield return new WaitForSeconds(slideTweenDuration * 0.7f);
                                ManualReorderBelowOrAboveRotation(slide, false);
                            } else {
                                ManualReorderBelowOrAboveRotation(slide, false);
                            }
                        }

                        slidingXs.Remove(xScipt);
                        _Xman._ColsActiveInSliding.Remove(cellToSlideTo.column);

                        // Refills the column below the target, then leaves completedSlideCheck
                        // false: the reorders started fresh bypass checks, and those take over
                        // clearing checkingSlides.
                        if (reOrder) {
                            ManualReorderBelowOrAboveRotation(cellToSlideTo);
                            _Xman.FindAllFirstCells();
                            completedSlideCheck = false;
                        }

                        // Only one slide is handled per pass; any further slides are picked up by
                        // the follow-up checks.
                        break;
                    }
                }
        }

        // Restarting CheckSegmentShuffle by name cancels a pending one, so a burst of completed
        // checks within 0.5 s triggers the shuffle check only once.
        if (completedSlideCheck) {
            checkingSlidesInProgress = false;
            StopCoroutine("CheckSegmentShuffle");
            // Two end-of-frame waits give other checks a chance to start; the no-interaction state
            // is hidden only if none did.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            if (!checkingSlidesInProgress) {
                _Xman.CheckToHideNoInteractions();
            }

            StartCoroutine("CheckSegmentShuffle");
            
            // A newer check that is sliding a seed clears it itself.
            if (slidingXs.Count == 0) {
                checkingSlides = false;
            }
        }

        checkingSlidesInProgress = false;

        yield return null;
    }

    private IEnumerator CheckSegmentShuffle() {
        // Runs half a second after the last completed slide check, and does nothing while the
        // round is rewarding.
        yield return new WaitForSeconds(0.5f);
        if (!_Xman.roundRewarding) {
            _ShuffleMan.CheckSegmentedCells();
        }
    }

    /// <summary>
    /// Appends every cell of the column in GridCells order; the list is not cleared here, so
    /// callers clear it first.
    /// </summary>
    private void GetAllCellsInColumns(ref List<GridCell> allCellsInColum, int col){
        for (int i = 0; i < _Xman.GridCells.Count; i++) {
            if (_Xman.GridCells[i].column == col) {
                allCellsInColum.Add(_Xman.GridCells[i]);
            }
        }
    }


    /// <summary>
    /// Rows of cells that cannot be passed through become nonDropLocations. Occupied cells that
    /// were not swiped go in the unswiped lists and swiped ones in swipedCells, but a swiped seed
    /// with a bubble is also kept as unswiped, so it falls instead of being removed. Occupied cells
    /// are expected to hold an X.
    /// </summary>
    private void DefineAndOrderCells(ref List<GridCell> allCellsInColum, int col, ref List<GridCell> unswipedCells, ref List<X> unswipedXs, ref List<GridCell> swipedCells, ref List<int> nonDropLocations) {
        for (int i = 0; i < allCellsInColum.Count; i++) {
            if (XManager.CannotPassThroughCell(allCellsInColum[i].gridState)) {
                nonDropLocations.Add(allCellsInColum[i].row);
            }
            if (allCellsInColum[i].inUse) {

                if (!allCellsInColum[i].beenSwiped) {
                    unswipedCells.Add(allCellsInColum[i]);
                    unswipedXs.Add(allCellsInColum[i]._X_);
                } else {
                    swipedCells.Add(allCellsInColum[i]);
                    if (allCellsInColum[i]._X_.hasBubble || allCellsInColum[i]._X_.isGoingToHaveBubble) {
                        unswipedCells.Add(allCellsInColum[i]);
                        unswipedXs.Add(allCellsInColum[i]._X_);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pairs unswipedXs[i] with newDestinations[i] by index and moves each seed to that row,
    /// delayed by removeTime. A seed stays put if its cell left the column, is not a free seed
    /// cell, or has no matching destination.
    /// </summary>
    private void ReOrderSeeds(ref List<X> unswipedXs, ref List<int> newDestinations, ref float  removeTime, int col) {
        for (int i = 0; i < unswipedXs.Count; i++) {
            if (unswipedXs[i].Cell_.column == col && XManager.IsNonTrappedSeedCell(unswipedXs[i].Cell_.gridState) && i < newDestinations.Count && newDestinations[i] >= 0) {
                X xScipt = unswipedXs[i];
                XSnapPosition xSnap = unswipedXs[i].GetComponent<XSnapPosition>();
                GridCell newCell = _Xman.FindCell(newDestinations[i], col);
                unswipedXs[i].Cell_.TempReset();
                xScipt.NewCell(newCell);
                LeanTween.cancel(xSnap.gameObject);
                xSnap.MoveToNewTarget(newCell.background, xDropTweenType, tweenDuration, removeTime);
            }
        }
    }

    /// <summary>
    /// Builds target rows for falling seeds inside the part of the column bounded by the nearest
    /// blocking rows around swipedCell. Destinations start as the rows of all free seed cells; rows
    /// and seeds outside the open window are dropped. Example: a blocker at row 2, swipedCell at
    /// row 4 and 6 rows give a window of 3..5 and destinations 3, 4, 5. With cells listed by rising
    /// row, seeds at rows 3 and 5 then pair with rows 3 and 4.
    /// </summary>
    private void SetNewDestinations(ref List<int> newDestinations, ref List<GridCell> allCellsInColum, ref List<X> unswipedXs, int col, ref List<int> nonDropLocations, ref List<GridCell> swipedCells, ref List<GridCell> actualCellCombo, GridCell swipedCell) {
        newDestinations.Clear();

        int j = 0;

        for (int i = 0; i < allCellsInColum.Count; i++) {
            if (allCellsInColum[i].column == col) {
                if (XManager.IsNonTrappedSeedCell(allCellsInColum[i].gridState)) {
                    newDestinations.Add(allCellsInColum[i].row);
                }
            }
        }

        j = 0;

        int lesserNonDropLocation = -1;
        int greaterNonDropLocation = -1;
        int max = 0;

        // lesser is the highest blocker row at or below swipedCell.row and greater is the lowest
        // at or above it; max starting at 0 and min at 100 mean rows outside 0..100 are never
        // chosen.
        if (swipedCell != null) {
            for (int i = 0; i < nonDropLocations.Count; i++) {
                if (nonDropLocations[i] <= swipedCell.row && nonDropLocations[i] >= max) {
                    lesserNonDropLocation = i;
                    max = nonDropLocations[i];
                }
            }

            int min = 100;

            for (int i = nonDropLocations.Count - 1; i >= 0; i--) {
                if (nonDropLocations[i] >= swipedCell.row && nonDropLocations[i] <= min) {
                    greaterNonDropLocation = i;
                    min = nonDropLocations[i];
                }
            }
        }

        // With no blocker on a side, the window runs to -1 below or to numberOfRows above, and
        // both limits are excluded.
        int rowLowerLimit = -1;
        int rowUpperLimit = 100;

        if (lesserNonDropLocation >= 0) {
            rowLowerLimit = nonDropLocations[lesserNonDropLocation];
        } else {
            rowLowerLimit = -1;
        }


        if (greaterNonDropLocation >= 0) {
            rowUpperLimit = nonDropLocations[greaterNonDropLocation];
        } else {
            rowUpperLimit = _Xman.numberOfRows;
        }

        // Seeds are trimmed to the window only when the column has blockers; seeds with no cell
        // are dropped in that case too.
        for (int i = 0; i < unswipedXs.Count; i++) {
            if (nonDropLocations.Count > 0) {
                if (unswipedXs[i].Cell_ != null) {
                    if (unswipedXs[i].Cell_.row <= rowLowerLimit || unswipedXs[i].Cell_.row >= rowUpperLimit) {
                        unswipedXs.RemoveAt(i);
                        i--;
                    }
                } else {
                    unswipedXs.RemoveAt(i);
                    i--;
                }
            }
        }

        // Destination rows outside the window are removed whether or not there are blockers.
        for (int i = 0; i < newDestinations.Count; i++) {
            if (newDestinations.Count > 0) {
                if (newDestinations[i] <= rowLowerLimit || newDestinations[i] >= rowUpperLimit) {
                    newDestinations.RemoveAt(i);
                    i--;
                }
            }
        }

        // j walks nonDropLocations from its first entry, and p counts seeds with a smaller row
        // than the current blocker. Once a seed is at or past that blocker, destinations from
        // index p with a smaller row than the blocker are removed and j moves on.
        int p = 0;

        for (int i = 0; i < unswipedXs.Count; i++) {
            int XCurrentRow = unswipedXs[i].Cell.row;
            if (j < nonDropLocations.Count) {
                if (XCurrentRow < nonDropLocations[j]) {
                    p++;
                } else {
                    for (int f = p; f < newDestinations.Count; f++) {
                        if (newDestinations[f] < nonDropLocations[j]) {
                            newDestinations.RemoveAt(f);
                            f--;
                        }
                    }
                    j++;
                }
            }
        }
    }

    /// <summary>
    /// Walks the shape's cells in this column from the highest row down. It records the first
    /// non-ice cell at the start and after each ice cell, so each run of swiped cells split by ice
    /// gets one segment cell. Example: plain rows 5 and 4, ice at row 3 and plain row 2 give
    /// segments at rows 5 and 2.
    /// </summary>
    private void FindCellThatsNotIce(int col, List<GridCell> actualCellCombo, ref List<GridCell> colSegments) {
            List<GridCell> copyActual = actualCellCombo.ToList();
            copyActual = copyActual.OrderBy(r => r.row).ToList();
            copyActual.Reverse();
            bool checkNext = true;

            for (int i = 0; i < copyActual.Count; i++) {
                if (copyActual[i].column == col) {
                    if (checkNext && !XManager.IsIceBlock(copyActual[i].gridState)) {
                        colSegments.Add(copyActual[i]);
                        checkNext = false;
                    } else if (XManager.IsIceBlock(copyActual[i].gridState)) {
                        checkNext = true;
                    }
                }
            }
        }

    /// <summary>
    /// For each swiped free seed cell in the column that is not a bubble cell, this schedules the
    /// background reset and score after removeTime and frees the cell at once. It then starts the
    /// seed's removal with its colour's collider, colour and material, and adds 0.09 s so three
    /// seeds go at 0, 0.09 and 0.18.
    /// </summary>
    private void SwipedCellActions(ref List<GridCell> swipedCells, ref float removeTime, ref bool fromSwiping, int col, ref List<GridCell> _bubbleCells) {
        for (int i = 0; i < swipedCells.Count; i++) {
            if (swipedCells[i].column == col) {
                if (swipedCells[i]._X_ != null) {
                    if (XManager.IsNonTrappedSeedCell(swipedCells[i].gridState)) {
                        X xScpt = swipedCells[i]._X_;
                        if (!_bubbleCells.Contains(swipedCells[i])) {
                            swipedCells[i].BackgroundScript.Invoke("ResetFromSwipe", removeTime);
                            StartCoroutine(_Score.ShowScore(swipedCells[i].cellPosition, removeTime, fromSwiping, xScpt.colourX));
                            swipedCells[i].TempReset();
                            StartCoroutine(xScpt.RemoveTheX(true, removeTime, true, false, seedStatueColliders[xScpt.colourX], spiritSeedCol[xScpt.colourX], spiritSeedMat[xScpt.colourX]));
                            removeTime += 0.09f;
                        }
                    }
                } else {
                    // A swiped cell with no seed is only logged.
                    Debug.LogError("NULLL");
                }
            }
        }
    }

    /// <summary>
    /// Each bubble in the column pops after removeTime plus a random 0 to 0.3 s reveal, and the
    /// swipe counter update waits for the whole reveal. Example: removeTime 0 and a reveal of 0.1
    /// give 0.1 + 0.9 + 0.11 = 1.11 s. Each bubble adds 0.18 s for the next one.
    /// </summary>
    private void BubbleCellLogic(ref List<GridCell> _bubbleCells, ref float removeTime, int col) {
        for (int i = 0; i < _bubbleCells.Count; i++) {
            if (_bubbleCells[i].column == col) {
                float revealTime = Random.Range(0f, 0.3f);
                float revealTimeLength = 0.8f + revealTime;
                float revealTimeRemainOn = 0.11f;
                _bubbleCells[i].BackgroundScript.StartCoroutine(_bubbleCells[i].BackgroundScript.PopBubble(removeTime, _bubbleCells[i]._X_, bubbleTempParent, revealTime, revealTimeLength, revealTimeRemainOn));
                _RMC.RemoveBubble();
                _bubbleCells[i]._X_.ResetAnim();
                _RMC._SwipeCounter.UpdateValue(3, false, removeTime + revealTime + revealTimeLength + revealTimeRemainOn, _Xman.roundRewarding);
                removeTime += 0.18f;
            }
        }
    }

    /// <summary>
    /// Each ice cell in the column is popped with its state from before the change. Glass_01 is
    /// removed from the round's count and becomes Normal; Glass_02 and Glass_03 drop one state.
    /// Each cell adds 0.22 s, but removeTime is set to 0 on return, so only the ice animations are
    /// staggered and later steps in the column start from 0.
    /// </summary>
    private void IceBlockCellLogic(ref List<GridCell> _iceBlockCells, ref float removeTime, int col) {
        for (int i = 0; i < _iceBlockCells.Count; i++) {
            if (_iceBlockCells[i].column == col) {
                _iceBlockCells[i]._X_.ResetAnim();
                _iceBlockCells[i]._X_._xParticles.ActivateIcePS();
                StartCoroutine(_iceBlockCells[i].backgroundScript.PopIce(_iceBlockCells[i].gridState, removeTime));
                if (_iceBlockCells[i].gridState == (int)XManager.GridStateNumbers.Glass_01) {
                    _RMC.RemoveGlass(_iceBlockCells[i].colourX);
                    _iceBlockCells[i].backgroundScript.SetGridState((int)XManager.GridStateNumbers.Normal);
                    _iceBlockCells[i]._X_.IceBlockActivate(false);
                } else if (_iceBlockCells[i].gridState == (int)XManager.GridStateNumbers.Glass_02) {
                    _iceBlockCells[i].backgroundScript.SetGridState(_iceBlockCells[i].gridState - 1);
                    _iceBlockCells[i]._X_.IceBlockPop();
                } else if (_iceBlockCells[i].gridState == (int)XManager.GridStateNumbers.Glass_03) {
                    _iceBlockCells[i].backgroundScript.SetGridState(_iceBlockCells[i].gridState - 1);
                    _iceBlockCells[i]._X_.IceBlockPop();
                }
                removeTime += 0.22f;
            }
        }
        removeTime = 0;
    }
    
    /// <summary>
    /// Reorders Seeds On/Above/Below a rotation.
    /// </summary>
    internal void ManualReorderBelowOrAboveRotation(GridCell rotationCell, bool below = true) {
        float time = 0;
        int col = rotationCell.column;
        GridCell adjacentCell = null;
        // below takes the cell at row - 1, otherwise row + 1; that cell acts as the swiped cell
        // that sets the drop window. With no such cell, nothing moves and no slide check starts.
        if (below) {
            adjacentCell = _Xman.FindCell(rotationCell.row - 1, col);
        } else {
            adjacentCell = _Xman.FindCell(rotationCell.row + 1, col);
        }

        if (adjacentCell == null) {
            return;
        }
        List<GridCell> allCellsInColum = new List<GridCell>();
        GetAllCellsInColumns(ref allCellsInColum, col);
        List<GridCell> unswipedCells = new List<GridCell>();
        List<GridCell> swipedCells = new List<GridCell>() { adjacentCell };

        List<X> unswipedXs = new List<X>();
        List<int> nonDropLocations = new List<int>();
        DefineAndOrderCells(ref allCellsInColum, col, ref unswipedCells, ref unswipedXs, ref swipedCells, ref nonDropLocations);
        List<int> newDestinations = new List<int>();
        // time stays 0, so the seeds move without delay.
        SetNewDestinations(ref newDestinations, ref allCellsInColum, ref unswipedXs, col, ref nonDropLocations, ref swipedCells, ref swipedCells, adjacentCell);

        ReOrderSeeds(ref unswipedXs, ref newDestinations, ref time, col);

        // A bypass check, since this can run while the calling slide pass still holds
        // checkingSlides.
        StartCoroutine(CheckSlides(true));
    }

    /// <summary>
    /// Reorders All Seeds in the given columns.
    /// </summary>
    internal void ManualReorderSeeds(List<int> columns, ref List<GridCell> cells) {

        float time = 0;

        List<GridCell> allCellsInColum = new List<GridCell>();
        List<GridCell> unswipedCells = new List<GridCell>();
        List<GridCell> swipedCells = new List<GridCell>();
        List<X> unswipedXs = new List<X>();

        List<int> nonDropLocations = new List<int>();

        for (int i = 0; i < columns.Count; i++) {
            // First throws if cells has no cell in this column, so cells must cover every listed
            // column; the cell it finds bounds the drop window.
            GridCell cellInCol = cells.First(r => r.column == columns[i]);
            allCellsInColum.Clear();
            GetAllCellsInColumns(ref allCellsInColum, columns[i]);
            unswipedCells.Clear();
            swipedCells.Clear();
            swipedCells.Add(cellInCol);
            unswipedXs.Clear();
            nonDropLocations.Clear();
            DefineAndOrderCells(ref allCellsInColum, columns[i], ref unswipedCells, ref unswipedXs, ref swipedCells, ref nonDropLocations);
            List<int> newDestinations = new List<int>();
            SetNewDestinations(ref newDestinations, ref allCellsInColum, ref unswipedXs, columns[i], ref nonDropLocations, ref swipedCells, ref swipedCells, cellInCol);

            ReOrderSeeds(ref unswipedXs, ref newDestinations, ref time, columns[i]);

            // One bypass slide check is started per column.
            StartCoroutine(CheckSlides(true));
        }

        _Xman.FindAllFirstCells();
    }

    internal void EndLevel() {
        // This also stops any running slide checks and the pending shuffle check, so no seed is
        // left sliding.
        StopAllCoroutines();
        // Clearing slidingXs matters because CheckSlides skips any seed still listed.
        slidingXs.Clear();
    }
}
