/*
 * Builds a level's grid from _GridLevel data and runs it. It creates the background cells under
 * gridOne, keeps a pool of X objects, places the starting seeds, and queues the preview X objects
 * that the cannon fires. MStart pauses input and starts M_Start, which runs these steps in a fixed
 * order and then hands input back to the player. After setup, the shared state is _gridCell
 * (row-major, indexed by cellNum), _FirstCells (each column's free drop target) and showingXs (the
 * fire queue). ShapeFound, RemoveCell and the hint timer keep that state current after every
 * match. DoRoundReward alternates between capturing cells and firing new seeds until the swipe
 * counter runs out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class XManager : MonoBehaviour
{
    /// <summary>
    /// The int values (Normal = 0 through Slide_Right = 9) are what level data and gridState hold.
    /// Every helper below casts enum entries to int before comparing, so reordering the members
    /// changes how stored levels are read.
    /// </summary>
    public enum GridStateNumbers { Normal, Bubble, Empty, Block, Glass_01, Glass_02, Glass_03, Rotation_0, Slide_Left, Slide_Right };

    /// <summary>
    /// The states a seed may be dropped into: Normal, Bubble and the three glass states.
    /// IsNonTrappedSeedCell narrows this to Normal and Bubble by excluding iceBlocks.
    /// </summary>
    public static GridStateNumbers[] availableSeedAreas	= new GridStateNumbers[] { GridStateNumbers.Normal, GridStateNumbers.Bubble,
                                                                                                                                              GridStateNumbers.Glass_01, GridStateNumbers.Glass_02, GridStateNumbers.Glass_03 };

    /// <summary>
    /// Glass states. SpawnStartingXs uses this set to start a seed frozen with IceBlockActivate
    /// instead of SpawnToGrid.
    /// </summary>
    public static GridStateNumbers[] iceBlocks = new GridStateNumbers[] { GridStateNumbers.Glass_01, GridStateNumbers.Glass_02, GridStateNumbers.Glass_03 };

    /// <summary>
    /// Read by CannotPassThroughCell. It includes glass and Rotation_0 but not Empty, so of the ten
    /// states only Normal, Bubble and Empty return false.
    /// </summary>
    public static GridStateNumbers[] unAvailableSeedPassing = new GridStateNumbers[] { GridStateNumbers.Block, GridStateNumbers.Glass_03, GridStateNumbers.Glass_02,
                                                                                      GridStateNumbers.Glass_01, GridStateNumbers.Rotation_0, GridStateNumbers.Slide_Left,
                                                                                      GridStateNumbers.Slide_Right };


    /// <summary>
    /// Same four members as onesThatSegment, read by CannotPassColumnBlock. It differs from
    /// unchangingColumnBlocks only by including Empty.
    /// </summary>
    public static GridStateNumbers[] unchangingColumnBlocksAndGaps  = new GridStateNumbers[] { 
                                                                                              GridStateNumbers.Block, 
                                                                                              GridStateNumbers.Slide_Left,
                                                                                              GridStateNumbers.Slide_Right, 
                                                                                              GridStateNumbers.Empty 
                                                                                              };

    /// <summary>
    /// Read by CannotPassAllSegmented: Block, both slides and Empty.
    /// </summary>
    public static GridStateNumbers[] onesThatSegment        = new GridStateNumbers[] {
                                                                                              GridStateNumbers.Block,
                                                                                              GridStateNumbers.Slide_Left,
                                                                                              GridStateNumbers.Slide_Right,
                                                                                              GridStateNumbers.Empty
                                                                                              };

    public static GridStateNumbers[] slideTypes             = new GridStateNumbers[] {  GridStateNumbers.Slide_Left, GridStateNumbers.Slide_Right };

    /// <summary>
    /// Read by IsAColumnBlock, which AddGridPositions uses to stop its upward column scan at the
    /// first solid blocker. Empty is not included.
    /// </summary>
    public static GridStateNumbers[] unchangingColumnBlocks = new GridStateNumbers[] {  GridStateNumbers.Block,
                                                                                        GridStateNumbers.Slide_Left,
                                                                                        GridStateNumbers.Slide_Right };

    /// <summary>
    /// The field is serialized for the inspector; the paired property gives other classes read-only
    /// access.
    /// </summary>
    [SerializeField] private ShapeManager               _ShapeManager;  public  ShapeManager              _ShapeManager_  { get { return _ShapeManager; } }
    [SerializeField] private ShuffleManager             _ShuffleMan;
    private int randNum;
    [SerializeField] private RoundManager               _RM;
    [SerializeField] private RoundManagerChecks         _RMC;           
    public CellRotation     _CellRotation;          
    [SerializeField] private Game                       _Game;											    public  Game                    _Game_          { get { return _Game; } }

    /// <summary>
    /// singleCell is the prefab that SetGridsForNextRound instantiates into gridOne; singleX is the
    /// prefab that AddXs instantiates into Xholder.
    /// </summary>
    public Transform singleCell, singleX;   

    /// <summary>
    /// New X objects are created at startingPos; SetShowXPosition moves the head of showingXs to
    /// JumpToPos.
    /// </summary>
    public Transform startingPos, JumpToPos;
    /// <summary>
    /// Row-major list of cells: row 0 first, columns left to right within each row.
    /// GetCellViaDirection indexes it by cellNum, so the order AddGridPositions adds entries in
    /// must be kept.
    /// </summary>
    private List<GridCell> _gridCell = new List<GridCell>();						
	/// <summary>
	/// Pool of rows*cols+10 X objects built by AddXs. Entries are picked by isActive and hasShot
	/// flags, and all of them are destroyed in EndLevel.
	/// </summary>
	private X[] _XFromCannon;

    /// <summary>
    /// Cells the cannon can fire into. FindAllFirstCells fills it with one free Normal/Bubble cell
    /// per column, marked with AddToNextCell; RemoveCell updates it one cell at a time.
    /// </summary>
    private List<GridCell> _FirstCells = new List<GridCell>();
    /// <summary>
    /// Indexes TopCells, which holds the top row in column order. A col outside 0..numberOfColums-1
    /// throws.
    /// </summary>
    internal GridCell GetTopCell(int col)
    {
        return TopCells[col];
    }
    internal List<GridCell> FirstCells { get { return _FirstCells; } }
    internal List<GridCell> GridCells { get { return _gridCell; } }

    internal X[] XFromCannon { get { return _XFromCannon; } }

    private List<GridCell> RowCells = new List<GridCell>();
    private List<GridCell> TopCells = new List<GridCell>();
    /// <summary>
    /// Seed-droppable cells under a block or slide that no slide reaches. CheckToHideNoInteractions
    /// hides each one once it holds no X.
    /// </summary>
    private List<GridCell> cellsToHide = new List<GridCell>();

    /// <summary>
    /// Defaults only; both AddGridPositions and SetGridsForNextRound overwrite them from
    /// _GridLevel.
    /// </summary>
    public int numberOfColums = 6, numberOfRows = 8;

    /// <summary>
    /// Preview queue, kept at five entries. Index 0 is the next to fire (TheNextX, NextCol), and
    /// index 1 drives the next-colour UI.
    /// </summary>
    internal List<X> showingXs = new List<X>();

    private RectTransform[] _singleXB;

    [SerializeField] private CannonFire     _CannonFire;
    [SerializeField] private QuoteManager   _QuoteM;
    [SerializeField] private FlowerStarManager _FlowerStarManager;
    public  GridLevel       _GridLevel;

    internal const float scaleFactor = 0.41f;

    public static Color backgroundCellCol;

	List<GridCell> cellCombinationB; 
	public Transform Xholder;
    public Transform XGridHolder;
    
    /// <summary>
    /// True while ShapeFound runs. ApplyCBomb, ApplyCBonus and DoRoundReward all wait for it to
    /// clear before going on.
    /// </summary>
    private bool shapeRemoving;

    [SerializeField] internal GridRestructure _GridRestructure;

    /// <summary>
    /// Set when AddXs and AddGridPositions finish; M_Start waits on both before the intro.
    /// </summary>
    private bool addedXs = false, addedCells = false;

    [SerializeField] internal ShakeEffect _gridShake;

    public RuyaGirlTransform ruyaGirl;
    public PlaySoundChild _musicComponent;

    /// <summary>
    /// True for the whole of DoRoundReward. It stops CheckAnyPlayerLocations from hinting or
    /// shuffling and is passed to the swipe counter.
    /// </summary>
    internal bool roundRewarding = false;

    /// <summary>
    /// True while RuyaPreparingGrid fills the grid; the tutorial hint path waits for it to clear.
    /// </summary>
    internal bool _RuyaPreparingGrid = false;

    [SerializeField] private EndOFLevelPS endOfLevelPS;


    public PlaySoundChild _SoundFX = null;
  
    private bool CapturingShapes = false;

    /// <summary>
    /// Cells whose grid state is Block (_blocks) or a slide (_slides). AddGridPositions rebuilds
    /// both lists before its hide scan.
    /// </summary>
    public List<GridCell> _blocks;
    public List<GridCell> _slides;
    public GridLayoutGroup gridOne;

    /// <summary>
    /// Columns SpawnEndOfLevelXs must not fire into. SetGridsForNextRound clears it.
    /// </summary>
    public List<int> _ColsActiveInSliding = new List<int>();

    /// <summary>
    /// ShapeFound re-checks for moves only while this is true. CheckAnyPlayerLocations sets it
    /// false when a match exists and true when none does.
    /// </summary>
    private bool checkedShuffling = true;

    public static int startingBGs = 42, startingXs = 24;

    /// <summary>
    /// Count that CheckAnyPlayerLocationsWait waits to see at zero before re-checking for moves;
    /// M_Start resets it for each level.
    /// </summary>
    internal static int numberBelowSlides = 0;
    /// <summary>
    /// Colour of the first cell in the most recent combination passed to ShapeFound.
    /// </summary>
    public static int lastColour = 0;

	/// <summary>
	/// SetJson must fill _RM.chosenLevel before M_Start reads it through LoadLevelGrid. The helper
	/// managers get this reference before any coroutine runs.
	/// </summary>
	internal void MStart()
	{
        _Game.GameInputMode = Game.PAUSED;

       
        _GridLevel.SetJson(_RM.LevelID, ref _RM.chosenLevel);

        _CellRotation.MStart(this);
        _GridRestructure.MStart(this, _ShuffleMan);
        _ShuffleMan.MStart(this);

        StartCoroutine(M_Start());
    }

   

    IEnumerator M_Start()
    {
        numberBelowSlides = 0;
        // Idle seconds before HintTimer shows a hint: 15 in normal play, 4 in the tutorial.
        if (!_Game.IsPlayTutorial)
        {
            maxTimer = 15f;
        }
        else
        {
            maxTimer = 4f;
        }

        _GridLevel.LoadLevelGrid(ref _RM.chosenLevel);
        _FlowerStarManager.PrepFlowers(_RMC.MaxMoves, _RMC.Difficulty);

        // Each coroutine sets its own flag as it finishes; the WaitUntil re-checks both flags
        // before the intro sequence starts.
        yield return StartCoroutine(AddGridPositions());
        yield return StartCoroutine(AddXs());

        

        yield return new WaitUntil(() => 
        {
            return addedXs && addedCells;

        });

        // The ReadyRuya steps and their pauses only run on a fresh load; a restart skips them.
        if (!_RM.FromRestart)
        {
            _RM.ReadyRuya(0);
            yield return new WaitForSeconds(0.1f);                              
        }


        // The WaitUntil below resumes once scaling is cleared elsewhere, or at once on a restart.
        ruyaGirl.scaling = true;

        if (!_RM.FromRestart)
        {
            _RM.ReadyRuya(1);
            yield return new WaitForSeconds(0.5f);
            if (_Game.IsPlayTutorial && _Game.tutorialLevel == 0)
            {

                yield return new WaitForSeconds(3f);
            }
        }
        else
        {
            if (_Game.IsPlayTutorial)
            {
                _RM.ShowTutorialRuya();
                yield return new WaitForSeconds(0.2f);
                if(_Game.tutorialLevel == 0)
                {
                    yield return new WaitForSeconds(3f);
                }
            }
        }

        // On a restart this returns true on the first check even if scaling is still true, so the
        // intro never waits on it.
        yield return new WaitUntil(() =>
        {
            if(ruyaGirl.scaling == false)
            {
                return true;
            }
            else
            {
                if (_RM.FromRestart)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        });

        // Cleared here so the next load plays the full intro again.
        _RM.FromRestart = false;

        // The cell intro must come first so seeds land in animated cells. Round values are set
        // before the preview queue is built, and input is only enabled after segments are found.
        yield return StartCoroutine(AnimateCells());

        yield return StartCoroutine(SpawnStartingXs());

        _RM.SetRoundValues();

        yield return StartCoroutine(Add_Showing_Xs());

        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(_Game.ReadyFromXMan());
        yield return new WaitForEndOfFrame();
        // LoadSegments runs before FindGridSegments, which searches the segments it loads.
        _GridLevel.LoadSegments();
        _ShuffleMan.FindGridSegments();
        yield return new WaitForEndOfFrame();
        _Game.GameInputMode = Game.PLAYERINPUT;
	}

    /// <summary>
    /// Short delay, then the five-entry preview queue is built.
    /// </summary>
    IEnumerator Add_Showing_Xs()
    {
        yield return new WaitForSeconds(0.1f);
        AddShowingXs();
    }

    #region SeedBlockCombinations
    /// <summary>
    /// Linear search over the three glass states, comparing as ints.
    /// </summary>
    internal static bool IsIceBlock(int gridState)
    {
        for (int a = 0; a < iceBlocks.Length; a++)
        {
            if (gridState == (int)iceBlocks[a])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true only for Normal and Bubble. For example, Glass_02 matches availableSeedAreas
    /// but is in iceBlocks, so it returns false.
    /// </summary>
    public static bool IsNonTrappedSeedCell(int val)
    {
        for (int a = 0; a < availableSeedAreas.Length; a++)
        {
            if (val == (int)availableSeedAreas[a])
            {
                if (!iceBlocks.Contains((GridStateNumbers)val))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True for Normal, Bubble and any glass state; Empty, Block, Rotation_0 and the slides return
    /// false.
    /// </summary>
    public static bool IsSeedDropAvailable(int val)
    {
        for (int a = 0; a < availableSeedAreas.Length; a++)
        {
            if (val == (int)availableSeedAreas[a])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// False only for Normal, Bubble and Empty, the three states missing from
    /// unAvailableSeedPassing.
    /// </summary>
    public static bool CannotPassThroughCell(int val)
    {
        for (int a = 0; a < unAvailableSeedPassing.Length; a++)
        {
            if (val == (int)unAvailableSeedPassing[a])
            {
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// True for Block, both slides and Empty.
    /// </summary>
    public static bool CannotPassAllSegmented(int val)
    {
        for (int a = 0; a < onesThatSegment.Length; a++)
        {
            if (val == (int)onesThatSegment[a])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True for Block and both slides; Empty returns false here, which is how this differs from
    /// CannotPassColumnBlock.
    /// </summary>
    public static bool IsAColumnBlock(int val)
    {
        for (int a = 0; a < unchangingColumnBlocks.Length; a++)
        {
            if (val == (int)unchangingColumnBlocks[a])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True for Block, both slides and Empty.
    /// </summary>
    public static bool CannotPassColumnBlock(int val)
    {
        for (int a = 0; a < unchangingColumnBlocksAndGaps.Length; a++)
        {
            if (val == (int)unchangingColumnBlocksAndGaps[a])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True only for Slide_Left and Slide_Right.
    /// </summary>
    public static bool IsASlide(int val)
    {
        for (int a = 0; a < slideTypes.Length; a++)
        {
            if (val == (int)slideTypes[a])
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    /// <summary>
    /// Plays the removal on every X that is marked active or visible, in random order, starting two
    /// removals per frame.
    /// </summary>
    internal IEnumerator AnimateXOut()
    {
        yield return new WaitForSeconds(0.01f);
        // Shuffles a copy, so the order of _XFromCannon, which other methods scan by index, is
        // left unchanged.
        var shuffledXs = _XFromCannon.ToList();
        StaticGameTools.Shuffle(shuffledXs);
        int a = 0;
        bool shouldwait = true;
        while (a < shuffledXs.Count)
        {                
                if (shuffledXs[a].isActive || shuffledXs[a].gameObject.activeInHierarchy)
                {

                // The outro path: the critter plays its outro and lets its flower star go before EndLevel
                // destroys it.
                StartCoroutine(shuffledXs[a].RemoveTheX(false, 0f, false, true));

                       
                        // shouldwait flips each time, so the frame yield follows the 1st, 3rd,
                        // 5th... started removal, pacing the removals two per frame.
                        if (shouldwait)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                        shouldwait = !shouldwait;
                }
            
            a++;
        }
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Fires the Intro or Outro trigger on every cell's animator, two per frame, either grouped by
    /// column or in random order.
    /// </summary>
    internal IEnumerator AnimateCells(bool intro = true)
    {
        yield return new WaitForEndOfFrame();

        int a = 0;
        List<GridCell> organisedList = new List<GridCell>();
        organisedList = _gridCell.ToList();

  

        if(_GridLevel.IntroRandom == false)
        {
            // Reverse, then a stable OrderBy on column, gives columns left to right with the top
            // row first. For example, [r0c0, r0c1, r1c0, r1c1] becomes [r1c0, r0c0, r1c1, r0c1].
            organisedList.Reverse();
            organisedList = organisedList.OrderBy(r => r.column).ToList();
        }
        else
        {
            StaticGameTools.Shuffle(organisedList);
        }


        // Same alternating flag as AnimateXOut: one frame yield after every second trigger.
        bool shouldwait = true;
        if (intro)
        {
            while (a < organisedList.Count)
            {
                organisedList[a].backgroundScript.animator.SetTrigger("Intro");
                a++;
                if (shouldwait)
                {
                    yield return new WaitForEndOfFrame();
                }
                shouldwait = !shouldwait;
            }
        }
        else
        {
            while (a < organisedList.Count)
            {
                organisedList[a].backgroundScript.animator.SetTrigger("Outro");
                a++;
                if (shouldwait)
                {
                    yield return new WaitForEndOfFrame();
                }
                shouldwait = !shouldwait;
            }
        }

      

    }

    /// <summary>
    /// Hides every cellsToHide entry that has no X, with delays of 0.65, 0.86, 1.07 s and so on.
    /// Hidden cells leave the list, and segments are reset if any hidden cell was segmented.
    /// </summary>
    internal void CheckToHideNoInteractions()
    {
        float time = 0.65f;
        int numberOfSegmentedCells = 0;

        for (int a = 0; a < cellsToHide.Count; a++)
        {
            if (!cellsToHide[a].inUse)
            {
                Debug.Log("HIDING" + cellsToHide[a].cellNum);
                if (cellsToHide[a].isSegmented)
                {
                    numberOfSegmentedCells++;
                }
                cellsToHide[a].BackgroundScript.HideAndNoInteraction(time);
                

                // Removing shifts later entries down, so a-- keeps the loop from skipping the next
                // cell.
                cellsToHide.RemoveAt(a);
                time += 0.21f;
                a--;
            }
        }

        if (numberOfSegmentedCells > 0)
        {
            StartCoroutine(_ShuffleMan.StartResetSegments());
        }
    }

	/// <summary>
	/// Places the level's starting seeds. Each seed-grid value in [0, NumberOfColours) takes the
	/// next pool entry in order; any other value leaves the cell empty. The placed X objects are
	/// then frozen or spawned, five per frame.
	/// </summary>
	private IEnumerator SpawnStartingXs(bool checkCellsInUse = false)
    {
        yield return new WaitForEndOfFrame();
        int[,] seedCols;
        _GridLevel.LoadSeedGrid(out seedCols);
        List<X> spawningXs = new List<X>();

        int seeds = 0;

        for (int a = 0; a < numberOfRows; a++)
        {
            for (int b = 0; b < numberOfColums; b++)
            {
                int col = seedCols[a, b];

                if (col >= 0 && col < GameManager.NumberOfColours)
                {
                    GridCell gridCell = FindCell(a, b);
                    // seeds counts up from 0 through the pool, at most one per cell, so it stays
                    // below the pool size of rows*cols+10.
                    var xPopBack = _XFromCannon[seeds].GetComponent<X>();
                    spawningXs.Add(xPopBack);
                    SetXToCellAndColour(col, xPopBack, gridCell);
                    seeds++;
                }
            }
        }

        yield return new WaitForSeconds(0.1f);

        var waitingCounts = 0;
        for (int a = 0; a < spawningXs.Count; a++)
        {
           
            // A seed on a glass cell starts frozen; any other seed plays its spawn.
            if (IsIceBlock(spawningXs[a].Cell.gridState))
            {
                spawningXs[a].IceBlockActivate(true);
            }
            else
            {
                spawningXs[a].SpawnToGrid();
            }

            spawningXs[a].Cell.BackgroundScript.AddXTasks();
            spawningXs[a].Cell.BackgroundScript.XConnectAtBeginning();
            waitingCounts++;
            // waitingCounts passes 4 on every fifth X, so one frame yield follows each five.
            if (waitingCounts > 4)
            {
                yield return new WaitForEndOfFrame();
                waitingCounts = 0;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Counts Normal/Bubble cells, occupied or not; with the default arguments,
    /// CheckCellIsAnAvailableType_AndInUse ignores occupancy.
    /// </summary>
    private int GetNumberOFNormalCells
	{
		get
		{
			int num = 0;
			for(int i = 0; i < GridCells.Count; i++)
			{
				if(CheckCellIsAnAvailableType_AndInUse(GridCells[i]))
				{
					num++;
				}
			}
			return num;
		}
	}

	/// <summary>
	/// Counts Normal/Bubble cells that hold no X; passing true makes the check require inUse to be
	/// false.
	/// </summary>
	private int GetNumberOFFreeNormalCells
	{
		get
		{
			int num = 0;
			for (int i = 0; i < GridCells.Count; i++)
			{
				if (CheckCellIsAnAvailableType_AndInUse(GridCells[i], true))
				{
					num++;
				}
			}
			return num;
		}
	}

    /// <summary>
    /// Fills the grid with seeds for the tutorial, then calls _event(true) if given.
    /// _RuyaPreparingGrid and RoundReady bracket the whole run.
    /// </summary>
    internal IEnumerator RuyaPreparingGrid(System.Action <bool> _event = null)
    {
        _RuyaPreparingGrid = true;

        _Game.RoundReady = false;

        yield return new WaitForSeconds(1f);

        int numberOfActiveXs = NumberOfActiveXs;

        // Leaves four cells unfilled. For a 6x8 grid this is 44, and SpawnEndOfLevelXs subtracts
        // the current active count from it.
        int seedsToSpawn = (numberOfRows * numberOfColums) - 4;
        bool checkCellIsInUse = true;

        yield return StartCoroutine(SpawnEndOfLevelXs(1f, checkCellIsInUse, seedsToSpawn, seedsToSpawn, numberOfActiveXs, true));
      
        yield return new WaitForEndOfFrame();

        yield return new WaitUntil(() => !Shuffling);

        // If no column has a free drop target, CheckAnyPlayerLocations may start a shuffle; this
        // waits a second and then for that shuffle to finish.
        if (_FirstCells.Count <= 0 && roundRewarding == false)
        {
            yield return new WaitForSeconds(1f);
            yield return new WaitUntil(() => !Shuffling);
        }

        if(_event != null)
        {
            _event(true);
        }
        

        _Game.RoundReady = true;
        _RuyaPreparingGrid = false;
    }

	/// <summary>
	/// Spends the remaining swipes: mode 0 captures occupied cells with particles and removes them,
	/// mode 1 fires new seeds into the cleared space. The two modes alternate while swipeCount
	/// stays above zero.
	/// </summary>
	internal IEnumerator DoRoundReward(int swipesRemaining)
	{
        roundRewarding = true;		
		yield return new WaitForSeconds(1f);
        _Game._GameGUI._TargetShapes.HideShape();

        int seedsInGrid = GetNumberOFFreeNormalCells;

        // 70% of all Normal/Bubble cells, clamped to 1..15. For example, 48 cells gives 33.6,
        // rounded to 34 and clamped to 15; 0 cells gives 0, raised to 1.
        int numberToPopEachTurn = Mathf.RoundToInt(GetNumberOFNormalCells * 0.7f);
        numberToPopEachTurn = Mathf.Clamp(numberToPopEachTurn, 1, 15);

        _musicComponent.PlayClip(1);
        yield return new WaitForSeconds(0.65f);
        yield return new WaitForEndOfFrame();

        int mode = 0;
       
        while (_RMC.swipeCount > 0)
        {
            // Waits for the swipe counter to finish updating before swipeCount is read again.
            yield return new WaitWhile(() => _RMC._SwipeCounter.waitingForSwipeCounter > 0);
            swipesRemaining = _RMC.swipeCount;
            switch (mode)
            {
                case 0:
                    // CaptureShapes starts ShapeFound without waiting on it, so the two WaitUntils
                    // cover both the capture and the removal.
                    yield return StartCoroutine(CaptureShapes(numberToPopEachTurn));
                    yield return new WaitUntil(() => !CapturingShapes);
                    yield return new WaitUntil(() => !shapeRemoving);
                    yield return new WaitForSeconds(0.5f);
                    mode = 1;
                    break;
                case 1:
                    yield return new WaitUntil(() => !_GridRestructure.checkingSlides);
                    seedsInGrid = GetNumberOFFreeNormalCells;
                    // swipesRemaining, just read from swipeCount, bounds how many seeds are fired.
                    yield return StartCoroutine(SpawnEndOfLevelXs(1f, true, numberToPopEachTurn, swipesRemaining, seedsInGrid, false));
                    yield return new WaitUntil(() => endOfLevelSpawnXs);
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForSeconds(0.5f);
                    mode = 0;
                    break;
                default: break;
            }

            yield return new WaitWhile(() => _RMC._SwipeCounter.waitingForSwipeCounter > 0);
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.1f);
        roundRewarding = false;
	}


    /// <summary>
    /// Linear membership test on an int list.
    /// </summary>
    bool CheckNumberIsIncluded(int num, List<int> array)
    {
        for (int a = 0; a < array.Count; a++)
        {
            if (num == array[a])
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Picks up to maxNumberToGrab occupied Normal/Bubble cells, bubbles first, sends a reward
    /// particle to each, and removes them as one combination. Each pick also calls UpdateValue(-1)
    /// on the swipe counter through RewardParticleToCell.
    /// </summary>
    IEnumerator CaptureShapes(int maxNumberToGrab)
    {
        CapturingShapes = true;
       

        var cellsToLookThrough = new List<GridCell>();


        var cells = new List<GridCell>();
        for(int a = 0; a < GridCells.Count; a++)
        {
            // The type check alone ignores occupancy; the explicit inUse test keeps only cells
            // that hold an X.
            if (CheckCellIsAnAvailableType_AndInUse(GridCells[a]) && GridCells[a].inUse == true)
            {
                cellsToLookThrough.Add(GridCells[a]);
            }
        }
        StaticGameTools.Shuffle(cellsToLookThrough);
        yield return new WaitForEndOfFrame();


        // OrderByDescending on a bool puts true first and is stable, so bubble cells lead and the
        // shuffled order holds within each group.
        cellsToLookThrough = cellsToLookThrough.OrderByDescending(r => r._X_.hasBubble).ToList();

        for (int a = 0; a < maxNumberToGrab; a++)
        {
            if(a >= cellsToLookThrough.Count)
            {
                break;
            }

            // Stops once the chosen cells match the swipes left. For example, with swipeCount 3
            // and maxNumberToGrab 15, three cells are taken.
            if (_RMC.swipeCount > cells.Count && cells.Count <= 25)
            {
                if (cellsToLookThrough[a].inUse)
                {
                    cells.Add(cellsToLookThrough[a]);
                }
            }
            else
            {
                break;
            }


        }

        endOfLevelPS.SetParticles(cells);

        yield return new WaitForSeconds(0.1f);
        int sound = 0;
        for (int a = 0; a < cells.Count; a++)
        {
            endOfLevelPS.AnimateParticles(sound);
            StartCoroutine(RewardParticleToCell(cells[a], cells[a]._X_));
            yield return new WaitForSeconds(Random.Range(0.13f, 0.2f));
            sound++;
            // sound cycles 0, 1, 2, 0... across the particle animations.
            if (sound > 2)
            {
                sound = 0;
            }

        }

        yield return new WaitUntil(() => { return endOfLevelPS.completed; });
        yield return new WaitForSeconds(0.2f);

        // fromSwiping is true, so ShapeFound also increments numberOfSwipes.
        StartCoroutine(ShapeFound(cells, true));
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.25f);
        CapturingShapes = false;
    }



    /// <summary>
    /// Decrements the swipe counter at once. After one second it opens the eyes of the X (if any)
    /// and sets the CellRewarding animator bool on the cell.
    /// </summary>
    IEnumerator RewardParticleToCell(GridCell gridCell, X x)
    {
        _RMC._SwipeCounter.UpdateValue(-1, false, 0f, roundRewarding);
        yield return new WaitForSeconds(1f);


        if(x != null)
        {
            x.OpenEyes();
        }

        gridCell.backgroundScript.animator.SetBool("CellRewarding", true);
    }

    /// <summary>
    /// Set false when SpawnEndOfLevelXs starts and true when it ends; DoRoundReward waits on it.
    /// </summary>
    bool endOfLevelSpawnXs = false;
    /// <summary>
    /// Fires the cannon into first cells, one per 0.5 s. seedsToSpawn = swipesRemaining - active X
    /// count, capped at numberToPopEachTurn when positive. For example, 8 swipes and 3 active gives
    /// 5; 2 swipes and 5 active gives -3, so nothing is fired but the flag is still set at the end.
    /// </summary>
    private IEnumerator SpawnEndOfLevelXs(float numberOFRows = 1f, bool checkCellsInUse = true, int numberToPopEachTurn = 0, int swipesRemaining = 0, int seedsInGrid = 1, bool fromTutorial = false)
    {
        endOfLevelSpawnXs = false;
        List<GridCell> allCells = new List<GridCell>();


		int numberOfActiveXs = NumberOfActiveXs;
        int seedsToSpawn = swipesRemaining - numberOfActiveXs;

		if (seedsToSpawn > 0 && seedsToSpawn > numberToPopEachTurn)
		{
			seedsToSpawn = numberToPopEachTurn;
		}
        if (seedsToSpawn > 0)
        {
            // Collects Normal/Bubble cells from row 0 upward until seedsToSpawn are found.
            for (int a = 0; a < numberOfRows; a++)
            {
                if (seedsToSpawn <= 0)
                {
                    break;
                }

                for (int b = 0; b < numberOfColums; b++)
                {
                    GridCell cell = FindCell(a, b);
                    if (CheckCellIsAnAvailableType_AndInUse(cell))
                    {
                        allCells.Add(cell);
                        
                        // Collection stops once the count reaches seedsToSpawn. Occupied cells
                        // count too, because entries only choose which columns to fire into.
                        if (allCells.Count >= seedsToSpawn)
                        {
                            break;
                        }
                    }
                }

                if (allCells.Count >= seedsToSpawn)
                {
                    break;
                }

            }
        }

        if (!fromTutorial)
        {
            _Game.playSoundChild.PlayClip(41);
        }
        // Shuffling spreads the chosen columns across the grid.
        StaticGameTools.Shuffle(allCells);
      
        for (int a = 0; a < allCells.Count; a++)
        {
            // With no drop target, waits one frame and checks once more; if there is still none,
            // this entry is skipped.
            if (_FirstCells.Count <= 0)
            {
                yield return new WaitForEndOfFrame();
            }
            if (_FirstCells.Count > 0)
            {
                yield return new WaitUntil(() => !_GridRestructure.checkingSlidesInProgress);

                if (!fromTutorial)
                {
                    // Fires only if this column has a drop target that is not sliding; otherwise
                    // the entry stays in the list and the loop moves on.
                    var selectedCell = _FirstCells.FirstOrDefault(r => r.column == allCells[a].column);
                    if (selectedCell != null && !_ColsActiveInSliding.Contains(selectedCell.column))
                    {
                        _CannonFire.TargetGridCell = selectedCell;
                        _CannonFire.OverRideFire(true);
            
                        // Removing the fired entry and stepping a back keeps the index on the next
                        // unfired entry.
                        allCells.RemoveAt(a);
                        a--;

                        yield return new WaitForSeconds(0.5f);
                    }
                }
                else
                {
                    // Tutorial path: ignores the entry's column and fires into the first cell that
                    // ranks highest by NeighbourHasColour.
                    var cellsByColours = _FirstCells.OrderByDescending(r => _ShapeManager._ShapeSwipe_.NeighbourHasColour(r, r.colourX)).ToList();
                    if (cellsByColours.Count > 0)
                    {
                        var selectedCell = cellsByColours[0];
                        if (selectedCell != null && !_ColsActiveInSliding.Contains(selectedCell.column))
                        {
                            _CannonFire.TargetGridCell = selectedCell;
                            _CannonFire.OverRideFire(true);

                            allCells.RemoveAt(a);
                            a--;

                            yield return new WaitForSeconds(0.5f);
                        }

                        // In the tutorial, firing stops as soon as the grid holds a match for the
                        // current shape.
                        GridCell[] cells = FindCellsForShape(true);
                        if (cells != null)
                        {
                            break;
                        }
                    }
                }

            }
        }



        yield return new WaitForSeconds(0.2f);

        endOfLevelSpawnXs = true;
    }


    /// <summary>
    /// Clears every previous boost highlight, then, if show is true, highlights each occupied cell
    /// whose colourX equals Colval.
    /// </summary>
    internal void SetBoostCell(int Colval, bool show)
	{
		// The increment clause steps i down and back up, so i stays 0 and each pass removes the
		// first entry until the list is empty.
		for(int i = 0; i < boostCells.Count; i--, i++)
		{
			boostCells[i].BackgroundScript.animator.SetBool("CellBoost", false);           
			boostCells.RemoveAt(i);
		}

      

		if (show)
		{
			for (int i = 0; i < GridCells.Count; i++)
			{
				if (GridCells[i].inUse)
				{
					if (GridCells[i].colourX == Colval)
					{
                        GridCells[i].BackgroundScript.animator.SetBool("CellBoost", true);					
						boostCells.Add(GridCells[i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Activates the X, sets its colour and layer, moves it onto the cell, and links cell and X
	/// both ways through Cell_ and AddX.
	/// </summary>
	private void SetXToCellAndColour(int col, X xScript, GridCell gridCell)
	{
		Transform xSelected = xScript.transform;
		xSelected.gameObject.SetActive(true);
        xScript.SetCritterLayer(col);
        xScript.colourX = col;
		xSelected.position = gridCell.background.position;
		xScript.isActive = true;
		xScript.Cell_ = gridCell;
		xScript.Cell_.AddX(xScript, xScript.colourX);
	}

	/// <summary>
	/// First pool entry with isActive false, or null. Unlike FindNextAvailableX it does not check
	/// hasShot.
	/// </summary>
	private X AvailableX()
	{
		for (int i = 0; i < _XFromCannon.Length; i++)
		{
			if (!_XFromCannon[i].isActive)
			{
				return _XFromCannon[i];
			}
		}

		return null;
	}

  
    /// <summary>
    /// Makes gridOne hold exactly rows*cols "XB" children and builds one GridCell per child in
    /// row-major order. It then finds first cells and decides which cells under blocks or slides
    /// get hidden. It appends to _gridCell, so EndLevel must have cleared the list first.
    /// </summary>
    IEnumerator AddGridPositions()
	{
        addedCells = false;
        yield return StartCoroutine(SetGridsForNextRound());

        int i = 0;
        int columns = 0;
        int rows = 0;
        _blocks.Clear();
        _slides.Clear();
        TopCells.Clear();

        numberOfColums = _GridLevel.ColCount;
        numberOfRows = _GridLevel.RowCount;
        gridOne.constraintCount = numberOfColums;
        int maxcells = numberOfColums * numberOfRows;
       
        _singleXB = new RectTransform[maxcells];
        int cellAddNumber = 0;
        // Children past maxcells are destroyed; Destroy is deferred to the end of the frame, which
        // is why the frames below are awaited before the second walk.
        foreach (RectTransform child in gridOne.transform)
        {
            if (child.tag == "XB")
            {
                if (cellAddNumber >= maxcells)
                {
                    Destroy(child.gameObject);
                }
                cellAddNumber++;
            }
        }
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        int waitingCounts = 0;
        foreach (RectTransform child in gridOne.transform)
		{
			if (child.tag == "XB")
			{
                if (i < maxcells)
                {
                    // i is both the list index and the cell number, which keeps
                    // GetCellViaDirection's index arithmetic valid.
                    _gridCell.Add(new GridCell(child.transform.position, rows, columns, i, this));
                    _singleXB[i] = child;
                    _gridCell[i].background = _singleXB[i];
                    _gridCell[i].backgroundScript = _singleXB[i].GetComponent<XBackground>();
                    _gridCell[i].backgroundScript.SetGridCell(_gridCell[i]);
                    _gridCell[i].backgroundScript.InteractionMode();

                    _gridCell[i].backgroundScript.SetGridState(_GridLevel.array2Da[rows, columns]);
                    _GridLevel.gridCell2D[rows, columns] = _gridCell[i];
                    
                    if (_GridLevel.array2Da[rows, columns] == (int)GridStateNumbers.Block)
                    {
                        _blocks.Add(_gridCell[i]);
                    }
                    else if (_GridLevel.array2Da[rows, columns] == (int)GridStateNumbers.Slide_Left || _GridLevel.array2Da[rows, columns] == (int)GridStateNumbers.Slide_Right)
                    {
                        _slides.Add(_gridCell[i]);
                    }

                    if (rows == numberOfRows -1)
                    {
                        TopCells.Add(_gridCell[i]);
                    }

                } 
                i++;
                
                columns++;

                // Row-major wrap. For example, with 6 columns, i = 7 maps to row 1, column 1.
                if (columns >= numberOfColums)
                {
                    columns = 0;
                    rows++;
                }
                
                waitingCounts++;
                if(waitingCounts > 4)
                {
                    yield return new WaitForEndOfFrame();
                    waitingCounts = 0;
                }
            }
		}
		FindAllFirstCells();

        int colCheck = -1;
        int rowCheck = -1;
        List<GridCell> cellsToChange = new List<GridCell>();
        GridCell cellToChange = null;

     

        // Every cell below a block loses interaction. For example, a block at row 3, column 2
        // affects rows 2, 1 and 0 of column 2. A cell under two blockers is added twice.
        foreach (GridCell blockedCell in _blocks)
        {
            colCheck = blockedCell.column;
            rowCheck = blockedCell.row;
            while (rowCheck > 0)
            {
                rowCheck--;
                cellToChange = FindCell(rowCheck, colCheck);
                cellToChange.backgroundScript.NoInteractionMode();
                cellsToChange.Add(cellToChange);
            }
        }

        // Same downward pass for slides.
        foreach (GridCell blockedCell in _slides)
        {
            colCheck = blockedCell.column;
            rowCheck = blockedCell.row;
            while (rowCheck > 0)
            {
                rowCheck--;
                cellToChange = FindCell(rowCheck, colCheck);
                cellToChange.backgroundScript.NoInteractionMode();
                cellsToChange.Add(cellToChange);
            }
        }

        yield return new WaitForEndOfFrame();

        cellsToHide.Clear();

        for (int d = 0; d < cellsToChange.Count; d++)
        {
            int lrows = cellsToChange[d].row;

            bool foundBlocker = false;

            // Left and right columns; indices outside the grid are skipped below.
            int[] neighbourCols = new int[] { cellsToChange[d].column - 1, cellsToChange[d].column + 1   };
            while (lrows < numberOfRows && foundBlocker == false)
            {
                if(lrows >= numberOfRows)
                {
                    break;
                }
                GridCell checkCell = FindCell(lrows, cellsToChange[d].column);
                // The upward scan from the cell stops at the first Block or slide in its own
                // column.
                if (!IsAColumnBlock(checkCell.gridState))
                {
                    for (int a = 0; a < neighbourCols.Length; a++)
                    {
                        if(neighbourCols[a] < 0 || neighbourCols[a] >= numberOfColums)
                        {
                            continue;
                        }
                        var neighbour = FindCell(lrows, neighbourCols[a]);
                        if (IsASlide(neighbour.gridState))
                        {
                            // a = 0 is the left neighbour. A Slide_Right on the left, or a
                            // Slide_Left on the right (a = 1), in any scanned row sets the cell to
                            // keep.
                            if(a == 0 && neighbour.gridState == (int)GridStateNumbers.Slide_Right)
                            {
                                cellsToChange[d].backgroundScript.cellHideMode = XBackground.CellHideMode.keep;
                                foundBlocker = true;
                                break;
                            }
                            if(a == 1 && neighbour.gridState == (int)GridStateNumbers.Slide_Left)
                            {
                                cellsToChange[d].backgroundScript.cellHideMode = XBackground.CellHideMode.keep;
                                foundBlocker = true;
                                break;
                            }
                        }                     
                    }
                }
                else
                {
                    break;
                }
                lrows++;
            }


        }

        // Only cells still in hide mode that can take a seed are queued. The Contains check drops
        // the duplicates from overlapping blockers.
        for (int a = 0; a < cellsToChange.Count; a++)        
        {
            if (cellsToChange[a].backgroundScript.cellHideMode == XBackground.CellHideMode.hide)
            {
                if (IsSeedDropAvailable(cellsToChange[a].gridState) && cellsToHide.Contains(cellsToChange[a]) == false)
                {
                    cellsToHide.Add(cellsToChange[a]);
                }
            }
        }

        addedCells = true;
        yield return null;
    }

    /// <summary>
    /// Makes sure gridOne has enough background children and reapplies level states to the existing
    /// cells. The number instantiated is rows*cols minus the current _gridCell count. For example,
    /// an empty list and a 6x8 level gives 48.
    /// </summary>
    internal IEnumerator SetGridsForNextRound()
    {
        int columns = 0;
        int rows = 0;
        _blocks.Clear();
        _slides.Clear();
        _ColsActiveInSliding.Clear();

        numberOfColums = _GridLevel.ColCount;
        numberOfRows = _GridLevel.RowCount;

        yield return new WaitForEndOfFrame();
        int difference = (numberOfColums * numberOfRows) - _gridCell.Count;
        var waitingCounts = 0;

        if (difference > 0)
        {
            for (int e = 0; e < difference; e++)
            {
                // Parented to gridOne, so the layout group positions it. Four are created per
                // frame.
                var backGround = Instantiate(singleCell, Vector3.zero, Quaternion.identity, gridOne.transform);
                backGround.localPosition = Vector3.zero;
                waitingCounts++;
                if (waitingCounts > 3)
                {
                    yield return new WaitForEndOfFrame();
                    waitingCounts = 0;
                }
            }
        }
        // Walks existing cells in row-major order and sets each state from array2Da; only blocks
        // are listed here.
        for (int d = 0; d < _gridCell.Count; d++)
        {
            _gridCell[d].backgroundScript.SetGridState(_GridLevel.array2Da[rows, columns]);

            if (_GridLevel.array2Da[rows, columns] == (int)GridStateNumbers.Block)
            {
                _blocks.Add(_gridCell[d]);
            }
           
            columns++;

            if (columns >= numberOfColums)
            {
                columns = 0;
                rows++;
            }

            waitingCounts++;
            if (waitingCounts > 3)
            {
                yield return new WaitForEndOfFrame();
                waitingCounts = 0;
            }

        }
    yield return null;
    }

    /// <summary>
    /// Fixed colours for this level, used front-first by FindAvialableShowingX and RandomColour
    /// before they fall back to random colours.
    /// </summary>
    private List<int> setColors = new List<int>();
   
    /// <summary>
    /// Loads the level's fixed colours and builds the five-entry preview queue. It writes
    /// showingXs[a] by index, so the list must be empty on entry (EndLevel clears it).
    /// </summary>
    private void AddShowingXs()
    {
		setColors.Clear();
		_GridLevel.LoadStartingSeeds(out setColors);

        for (int a = 0; a < 5; a++)
        {
            showingXs.Add(FindAvialableShowingX());
            showingXs[a].gameObject.SetActive(true);
            showingXs[a].SetCritterLayer(showingXs[a].colourX);
        }
        
        SetShowXPosition();
        ShowVisualColour();
    }

    /// <summary>
    /// Called after FinishedWithX removed the head. The appended X brings the count back to five,
    /// so index 4 is the new one that gets activated.
    /// </summary>
    private void showingXsAdd()
    {
     
            showingXs.Add(FindNextAvailableX());
            _FlowerStarManager.ActivatedNewSeed(showingXs[0]);
            showingXs[4].gameObject.SetActive(true);
       
        SetShowXPosition();       
    }

    /// <summary>
    /// Cancels tweens on every preview entry but moves only the head: drawn last among its
    /// siblings, placed at JumpToPos, then tweened 0 to 1 over 0.25 s.
    /// </summary>
    private void SetShowXPosition()
    {
        for (int a = 0; a < showingXs.Count; a++)
        {
            LeanTween.cancel(showingXs[a].gameObject);
            if(a == 0)
            {
                showingXs[0].transform.SetAsLastSibling();
                showingXs[0].readyToBounce = false;
                showingXs[0]._Animator.SetTrigger("SpawningIn");
                showingXs[0].transform.position = JumpToPos.position;
                LeanTween.value(showingXs[0].gameObject, OnSpawningInTweenUpdate, 0f, 1f, 0.25f).setEase(LeanTweenType.easeInOutBack).setDelay(0f);
            }
        }
    }

    /// <summary>
    /// readyToBounce turns on once the tween's ratio argument reaches 0.65.
    /// </summary>
    void OnSpawningInTweenUpdate(float val, float ratio)
    {
        if(ratio >= 0.65f)
        {
            showingXs[0].readyToBounce = true;
        }
    }

    #region Column Nom Good
    /// <summary>
    /// Free, seed-droppable cells in column col below row. For example, row 4, column 1 gives any
    /// free cells in rows 0 to 3 of column 1.
    /// </summary>
    internal List<GridCell> FindColCells(int row, int col)
    {
        List<GridCell> cells = new List<GridCell>();
        for (int a = 0; a < GridCells.Count; a++)
        {
            if (GridCells[a].inUse == false && IsSeedDropAvailable(GridCells[a].gridState) && GridCells[a].backgroundScript != null)
            {
                if (GridCells[a].column == col && GridCells[a].row < row)
                {
                    cells.Add(GridCells[a]);
                }
            }

        }
        return cells;
    }

    #endregion

    List<GridCell> boostCells = new List<GridCell>();


    public void NonUsedCellFeedback(GridCell cell)
    {
        cell.BackgroundScript.CellNotInUseTapFeedback();
    }

   

    /// <summary>
    /// Resets per-level state and destroys every pooled object. The array keeps the destroyed
    /// entries until AddXs replaces it on the next load.
    /// </summary>
    internal IEnumerator EndLevel()
    {
        _GridRestructure.EndLevel();
        _ShuffleMan.EndLevel();
        _gridCell.Clear();
        showingXs.Clear();
        _FirstCells.Clear();
        for (int a = 0; a < _XFromCannon.Length; a++)
        {
            Destroy(_XFromCannon[a].gameObject);
        }
        numberOfSwipes = 0;
        RowCells.Clear();
        yield return null;
    }

    /// <summary>
    /// Takes the next fixed colour from setColors; once that list is empty, picks a random index
    /// into _RM.AvailableColours.
    /// </summary>
    internal int RandomColour()
	{
        if (setColors.Count <= 0)
        {
            return _RM.GetColour(Random.Range(0, _RM.AvailableColours.Length));
        }
       
		else
		{            
			var colourReturned = setColors[0];
			
			setColors.RemoveAt(0);
			return colourReturned;
		}
	}

  
    /// <summary>
    /// Takes up to numberOfColums unused, unshot pool entries and colours them, marking them active
    /// and shot. If the pool runs short, the later array slots stay null.
    /// </summary>
    private X[] FindNextDropRow()
    {
        X[] array = new X[numberOfColums];
        
        int count = 0;
        for (int i = 0; i < _XFromCannon.Length; i++)
        {
            X critter = _XFromCannon[i].GetComponent<X>();
            if (!critter.isActive && !critter.hasShot)
            {
                SetXValues(critter);
                array[count] = critter;
                critter.hasShot = true;
                critter.isActive = true;
                count++;
                if (count >= numberOfColums)
                    break;
            }
        }
        return array;
    }

    /// <summary>
    /// The removed cell stops being a drop target. The next free non-trapped cell in its column,
    /// searched from above any block, takes its place if it is not already listed. Then the grid is
    /// checked for remaining moves.
    /// </summary>
    public void RemoveCell(GridCell gridCell)
    {                
        _FirstCells.Remove(gridCell);
        gridCell.BackgroundScript.RemoveFromNextCell();

        var cellAbove = GetAvailableCell(gridCell.row + 1, gridCell.column, true);
        if (cellAbove != null)
        {
            if (cellAbove.row < numberOfRows)
            {
                if (!_FirstCells.Contains(cellAbove))
                {
                    if (!cellAbove.inUse)
                    {
                        cellAbove.BackgroundScript.AddToNextCell();
                        _FirstCells.Add(cellAbove);
                    }
                }
            }

        }

        CheckAnyPlayerLocations();

    }

    /// <summary>
    /// When checkForBlock is set and the column has a block, the search starts just above the
    /// highest block and startRow is ignored. Cells that are not Normal or Bubble are stepped over.
    /// Returns the first free cell, or null past the grid.
    /// </summary>
    private GridCell GetAvailableCell(int startRow, int col, bool checkForBlock = true)
    {
        bool found = false;
        int hasBlockerIndex = -1;

        if (checkForBlock)
        {
            if (_GridLevel.CheckHasBlockInCol(col))
            {
                hasBlockerIndex = _GridLevel.FindHighestBlockInCol(col);
            }
        }
        int itteration = 0;

        while (!found)
        {
            GridCell grid = null;
            if (!checkForBlock)
            {
                grid = FindCell(startRow + itteration, col);
            }
            else
            {
                if (hasBlockerIndex >= 0)
                {
                    grid = FindCell(hasBlockerIndex + 1 + itteration, col);
                }
                else
                {
                    grid = FindCell(startRow + itteration, col);
                }
            }

            if (grid != null)
            {
                // An occupied Normal/Bubble cell is stepped over; the first free one is returned.
                if (IsNonTrappedSeedCell(grid.gridState))
                {
                    if (!grid.inUse)
                    {
                        return grid;
                    }
                    else
                    {
                        itteration++;
                    }
                }
                else
                {
                    removeIterations++;
                    itteration++;
                    // Non-seed cells are stepped over until one lies at or past numberOfRows; a
                    // null from FindCell also ends the search.
                    if (grid.row >= numberOfRows)
                    {
                        found = true;
                        return null;
                    }
                }

            }
            else
            {
                found = true;
                return null;
            }
        }

        return null;
    }

    private int removeIterations = 0;

    /// <summary>
    /// This overload returns the first Normal or Bubble cell from row startRow upward, whether or not it
    /// is in use.
    /// </summary>
    private GridCell GetAvailableCell(int startRow, int col)
    {
        bool found = false;

        int itteration = 0;

        while (!found)
        {
            GridCell grid = FindCell(startRow + itteration, col);

            if (grid != null)
            {
                if (CheckCellIsAnAvailableType_AndInUse(grid))
                {
                    return grid;
                }
                else
                {
                    removeIterations++;
                    itteration++;
                    if (grid.row >= numberOfRows)
                    {
                        found = true;
                        return null;
                    }
                }

            }
            else
            {
                found = true;
                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Runs only when no column has a drop target and no reward is running. If the current shape
    /// still matches somewhere, checkedShuffling turns off and a hint may show; otherwise a
    /// reshuffle path starts.
    /// </summary>
    internal void CheckAnyPlayerLocations()
    {
        if (_FirstCells.Count <= 0 && roundRewarding == false)
        {
            var testShapes = new List<List<GridCell>>();
            testShapes = FindAvailableShapes(ref testShapes, false, _gridCell, _ShapeManager.CurrentShape);

            if (testShapes.Count > 0)
            {
                checkedShuffling = false;
                // This check is stricter than GetShapeToHint's own 2.5 s threshold, so this path
                // hints only after more than 3 s idle.
                if(hintTimer > 3f)
                {                   
                    GetShapeToHint();
                }                

            }
            else
            {
                if(roundRewarding == false)
                {
                    checkedShuffling = true;
                    testShapes.Clear();
                    StartCoroutine(CheckAnyPlayerLocationsWait());
                }
            }
        }
    }

    /// <summary>
    /// If seeds are still below slides, waits for them and for slide checks to finish, then checks
    /// again; otherwise shuffles at once.
    /// </summary>
    IEnumerator CheckAnyPlayerLocationsWait()
    {
        yield return new WaitForEndOfFrame();
        if (numberBelowSlides > 0)
        {
            yield return new WaitUntil(() => { return numberBelowSlides <= 0 && _GridRestructure.checkingSlidesInProgress == false; });
            CheckAnyPlayerLocations();
        }
        else
        {
            StartCoroutine(_ShuffleMan.SimpleShuffle());
        }
    }

    internal bool Shuffling
    {
        get
        {
            return _ShuffleMan.shuffling;
        }
    }


    /// <summary>
    /// Steps one cell in dir and returns it only if its state can take a seed. Occupancy is not
    /// checked, and glass is accepted when checkIsTrapped is false.
    /// </summary>
    internal GridCell FindCellReShuffleViaDir(GridCell cell, ShapeManager.direction dir, int shapeCount, bool checkIsTrapped = true)
    {
        GridCell getCell = null;
        getCell = GetCellViaDirection(ref getCell, ref cell, dir);

        // When no steps have been taken yet, the first cell is accepted in any seed state (glass too).
        if(shapeCount <= 0)
        {
            checkIsTrapped = false;
        }

        if (getCell != null)
        {
            // A shuffle places seeds in the cells returned, so a block, empty, rotation or slide cell is never one.
            if(IsSeedDropAvailable(getCell.gridState) && CheckCellIsAnAvailableType_AndInUse(getCell, false, checkIsTrapped))
            {
                return getCell;
            }
        }

        return null;
    }

    /// <summary>
    /// Removes the markers from the old first cells, then gives each column its free non-trapped
    /// cell. The search starts at row 0, or just above the column's highest block.
    /// </summary>
    internal void FindAllFirstCells()
    {
        for(int  a = 0; a < _FirstCells.Count; a++)
        {
            _FirstCells[a].BackgroundScript.RemoveFromNextCell();
        }

        _FirstCells.Clear();
        for (int a = 0; a < numberOfColums; a++)
        {
            bool found = false;
            int itter = 0;
            while (found == false)
            {
                GridCell getGrid = GetAvailableCell(itter, a, true);
                if (getGrid != null)
                {
                    if (getGrid.row < numberOfRows)
                    {
                        if (!getGrid.inUse)
                        {
                            getGrid.BackgroundScript.AddToNextCell();
                            _FirstCells.Add(getGrid);
                            found = true;
                            break;
                        }
                        else
                        {
                            itter++;
                            found = false;
                            continue;
                        }
                    }
                    else
                    {                        
                        found = true;
                        break;
                    }
                }
                else
                {                   
                    found = true;
                    break;
                }
            }
        }
    }

    internal GridCell FindCell(int row, int colum)
    {
        return _GridLevel.FindCell(row, colum);
    }

    /// <summary>
    /// Collects every match of the current shape, or of Dash when useTargetShape is false, and
    /// returns one at random; null if there are none.
    /// </summary>
    internal GridCell[] FindCellsForShape(bool useTargetShape)
	{
        List<List<GridCell>> shapeCombinationArray = new List<List<GridCell>>();

        Shape shapeToFind;

        if(useTargetShape)
        {
            shapeToFind = _ShapeManager.CurrentShape;
        }
        else
        {
            shapeToFind = _ShapeManager.GetShapeByType(ShapeManager.ShapeNumbers.Dash);
        }


        
        shapeCombinationArray = FindAvailableShapes(ref shapeCombinationArray, false, _gridCell, shapeToFind);


        if (shapeCombinationArray.Count > 0)
        {
            int rando = Random.Range(0, shapeCombinationArray.Count);

            return shapeCombinationArray[rando].ToArray();
        }

       

        return null;
    }

    /// <summary>
    /// Pool size is cells plus ten. For example, a 6x8 grid gives 58 objects. Each is created at
    /// startingPos under Xholder, started with MStart and deactivated, five per frame.
    /// </summary>
    private IEnumerator AddXs()
    {
        addedXs = false;
        int numberOfSeeds = numberOfRows * numberOfColums + 10;
        _XFromCannon = new X[numberOfSeeds];
        var waitingCounts = 0;
        for (int a = 0; a < _XFromCannon.Length; a++)
        {
            Transform xTransform = Instantiate(singleX, startingPos.position, Quaternion.identity, Xholder);
            _XFromCannon[a] = xTransform.GetComponent<X>();
            _XFromCannon[a].MStart();
            _XFromCannon[a].gameObject.SetActive(false);
            waitingCounts++;
            if (waitingCounts > 4)
            {
                yield return new WaitForEndOfFrame();
                waitingCounts = 0;
            }
        }
        addedXs = true;
    }

    /// <summary>
    /// Throws if the queue is empty.
    /// </summary>
    public X TheNextX
    {
        get
        {
            return showingXs[0];
        }
    }

    public int NextCol
    {
        get
        {
            return showingXs[0].colourX;
        }
    }


    /// <summary>
    /// Counts pool entries that are active, not being removed, not frozen in ice, and attached to a
    /// cell.
    /// </summary>
    public int NumberOfActiveXs
    {
        get
        {
            int numberActive = 0;
            for (int a = 0; a < _XFromCannon.Length; a++)
            {
                if (_XFromCannon[a].isActive && !_XFromCannon[a].beingRemoved && !_XFromCannon[a].inIce)
                {
                    if(_XFromCannon[a].Cell != null)
                    {
                        numberActive++;
                    }
                }
            }

            // The queued preview critters have no cell, so they are not in the count.
            return numberActive;
        }
    }

    public int NumberOfShuffles { get { return _ShuffleMan.numberOfShuffles; } }

    /// <summary>
    /// Keeps the queue at five: drops the head, appends a new X, and refreshes the next-colour UI.
    /// </summary>
    public void FinishedWithX()
    {
        showingXs.RemoveAt(0);   
        showingXsAdd();
        ShowVisualColour();

    }

  
    [SerializeField] private NextColourUI _NextUIColour;

    public Image[] ruya_Seed_Colour_Halo;

    /// <summary>
    /// Shows the colour of the X after the current one; needs at least two entries in showingXs.
    /// </summary>
    void ShowVisualColour()
    {
        _NextUIColour.SetState(showingXs[1].colourX);
    }

    /// <summary>
    /// Per-frame entry point, driven from outside this class.
    /// </summary>
    public void MUpdate()
	{
        HintTimer();
        TestShuffleSegment();
	}

    void TestShuffleSegment()
    {
        _ShuffleMan.MUpdate();
    }

    private float hintTimer = 0f, maxTimer = 15f;
   
    /// <summary>
    /// Adds time only while no swipe is in progress. When the timer passes maxTimer, it is set to 3
    /// so GetShapeToHint's 2.5 s check passes. In the tutorial, if no hint can show, it stays near
    /// 3 and retries after about maxTimer - 3 seconds (about 1 s when maxTimer is 4).
    /// </summary>
    void HintTimer()
    {
        if (_Game.ShapeSwiping == false)
        {
            hintTimer += Time.deltaTime;
            if (hintTimer > maxTimer)
            {
                hintTimer = 3f;
                if (_Game.IsPlayTutorial == false)
                {
                    GetShapeToHint();
                    hintTimer = 0f;
                }
                else
                {
                    if (_Game_._TutHL.GetCurrentTutInput == TutorialHighlight.PlayerInput.User)
                    {
                        if (_RuyaPreparingGrid == false)
                        {
                            GetShapeToHint();
                            hintTimer = 0f;
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Refuses below 2.5 s, otherwise resets the timer and plays the hint on one random match of
    /// the current shape.
    /// </summary>
    internal void GetShapeToHint()
    {      
        if(hintTimer < 2.5f)
        {
            return;
        }
        else
        {            
            hintTimer = 0f;
        }
      

        List<List<GridCell>> shapeCombinationArray = new List<List<GridCell>>();
        shapeCombinationArray = FindAvailableShapes(ref shapeCombinationArray, false, _gridCell, _ShapeManager.CurrentShape);

        if (shapeCombinationArray.Count > 0)
        {
            int rando = Random.Range(0, shapeCombinationArray.Count);
            StartCoroutine(ActivateHint(shapeCombinationArray[rando], 0f));
        }
    }

    /// <summary>
    /// After time seconds, plays the hint sound, fires ShowHint on the X of each cell in the shape,
    /// and resets the timer.
    /// </summary>
    internal IEnumerator ActivateHint(List<GridCell> shape, float time)
    {
        yield return new  WaitForSeconds(time);
        _SoundFX.PlayClip(15);

        if(shape.Count > 0)
        {
            for (int a = 0; a < shape.Count; a++)
            {
                shape[a]._X_._Animator.SetTrigger("ShowHint");
            }
        }

        hintTimer = 0f;
    }

    #region FindConnectedRegions

    /// <summary>
    /// From each occupied cell, tries each direction path of the shape in turn. Every step must
    /// reach an occupied cell of the previous cell's colour. A path records a copy and stops once
    /// it has more than lowestShapeNumSwipes steps; for example, 2 needs three cells. Each start
    /// cell adds at most one match, and findOne stops after the first. Results are appended to the
    /// shapes passed in, and that same list is returned.
    /// </summary>
    internal List<List<GridCell>> FindAvailableShapes(ref List<List<GridCell>> shapes, bool findOne, List<GridCell> gridCellsToLookIn, Shape shapeToLookFor)
    {
        GridCell tempCell = null;
        bool foundCombination = false;

        List<GridCell> tempCellCombination = new List<GridCell>();



        for (int a = 0; a < gridCellsToLookIn.Count; a++)
        {
            tempCellCombination.Clear();
            // With false, CheckCellIsInUse skips the state check, so any occupied cell, glass
            // included, can start a match.
            if (CheckCellIsInUse(gridCellsToLookIn[a], false))
            {

                tempCellCombination.Add(gridCellsToLookIn[a]);

                foundCombination = false;

                for (int n = 0; n < shapeToLookFor.numberOfCombination; n++)
                {
                    // Every path is walked for combinationLength[0] steps, the length of the first
                    // combination.
                    for (int i = 0; i < shapeToLookFor.combinationLength[0]; i++)
                    {
                        tempCell = FindCellForHintViaDir(tempCellCombination[tempCellCombination.Count - 1], shapeToLookFor.swipeCombination[n, i]);

                        if (tempCell != null)
                        {

                            tempCellCombination.Add(tempCell);

                            if(tempCellCombination.Count-1 >= shapeToLookFor.lowestShapeNumSwipes)
                            {
                                foundCombination = true;
                                List<GridCell> tempHolder = new List<GridCell>();
                                tempHolder = tempCellCombination.ToList();
                                shapes.Add(tempHolder);
                                
                                break;
                            }                                
                        }
                        else
                        {
                            // A failed step cuts the list back to the start cell and abandons this
                            // path.
                            tempCellCombination.RemoveRange(1, tempCellCombination.Count - 1);
                            break;
                        }
                        if (foundCombination)
                        {
                            break;
                        }
                    }

                    if (foundCombination)
                    {
                        break;
                    }
                    // Resets to the start cell before the next path is tried.
                    tempCellCombination.RemoveRange(1, tempCellCombination.Count - 1);
                }

                if (foundCombination && findOne)
                {
                    break;
                }
            }

            if (foundCombination && findOne)
            {
                break;
            }
        }

        return shapes;
    }

    /// <summary>
    /// With checkTrappedLogic false this reduces to inUse; with true the cell must also be Normal
    /// or Bubble.
    /// </summary>
    private bool CheckCellIsInUse(GridCell cell, bool checkTrappedLogic = true)
    {
        if (cell.inUse)
        {
            if (CheckCellIsAnAvailableType_AndInUse(cell, false, checkTrappedLogic))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// First a type check: Normal/Bubble only when checkIsNonTrappedSeedSell is true, any state
    /// otherwise. Then an occupancy check: ignored when checkCellIsInUse is false, and when it is
    /// true the cell must have inUse false.
    /// </summary>
    internal bool CheckCellIsAnAvailableType_AndInUse(GridCell cell, bool checkCellIsInUse = false, bool checkIsNonTrappedSeedSell = true)
    {
        bool isAvailableType = false;
        if (checkIsNonTrappedSeedSell)
        {
            if (IsNonTrappedSeedCell(cell.gridState))
            {
                isAvailableType = true;
            }
        }
        else
        {
            isAvailableType = true;
        }

        if (isAvailableType)
        {
            if (checkCellIsInUse == false)
            {
                return true;
            }
            else
            {
                if (!cell.inUse)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the neighbour in dir only if it is occupied and has the same colourX as cell.
    /// </summary>
    private GridCell FindCellForHintViaDir(GridCell cell, ShapeManager.direction dir)
    {
        GridCell getCell = null;
        getCell = GetCellViaDirection(ref getCell, ref cell, dir);
        if (getCell != null)
        {
            if (CheckCellIsInUse(getCell, false))
            {
                if (getCell.colourX == cell.colourX)
                {
                    return getCell;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Checks the row or column bound, then steps by index. With 6 columns, cellNum 8 (row 1,
    /// column 2) gives 9 right, 7 left, 14 up and 2 down. Stepping off the grid returns newCell
    /// unchanged, which callers pass in as null.
    /// </summary>
    private GridCell GetCellViaDirection(ref GridCell newCell, ref GridCell oldCell, ShapeManager.direction dir)
    {
        switch (dir)
        {
            case ShapeManager.direction.right:
                if (oldCell.column + 1 <= numberOfColums - 1)
                {
                    newCell = GridCells[oldCell.cellNum + 1];
                }
                break;
            case ShapeManager.direction.left:
                if (oldCell.column - 1 >= 0)
                {
                    newCell = GridCells[oldCell.cellNum - 1];
                }
                break;
            case ShapeManager.direction.up:
                if (oldCell.row + 1 <= numberOfRows - 1)
                {
                    newCell = GridCells[oldCell.cellNum + numberOfColums];
                }
                break;
            case ShapeManager.direction.down:
                if (oldCell.row - 1 >= 0)
                {
                    newCell = GridCells[oldCell.cellNum - numberOfColums];
                }
                break;
            default:
                break;
        }

        return newCell;
    }
    #endregion
    /// <summary>
    /// First unused, unshot pool entry, coloured and marked active by SetXValues; null once the
    /// pool is exhausted.
    /// </summary>
    internal X FindNextAvailableX()
    {
        for (int a = 0; a < _XFromCannon.Length; a++)
        {

            if (!_XFromCannon[a].isActive && !_XFromCannon[a].hasShot)
            {
                SetXValues(_XFromCannon[a]);
                return _XFromCannon[a];
            }

        }

        return null;
    }

	/// <summary>
	/// Same selection as FindNextAvailableX, but the colour comes from setColors first. The layer
	/// is not set here; AddShowingXs sets it.
	/// </summary>
	private X FindAvialableShowingX()
    {
        for (int a = 0; a < _XFromCannon.Length; a++)
        {
            X critter = _XFromCannon[a];
            if (!critter.isActive && !critter.hasShot)
            {
                int getColour;
                if (setColors.Count <= 0)
                {
                    getColour = _RM.GetColour(Random.Range(0, _RM.AvailableColours.Length));
                }
                else
                {
                    getColour = setColors[0];
                    setColors.RemoveAt(0);
                }

				critter.isActive = true;
                critter.colourX = getColour;
               
				return _XFromCannon[a];
            }

        }

        return null;
    }

    /// <summary>
    /// Marks the X active and gives it the next colour from RandomColour, setting both its layer
    /// and colourX.
    /// </summary>
    private void SetXValues(X xScript)
    {
        int randomColour = RandomColour();

      
        xScript.isActive = true;
      xScript.SetCritterLayer(randomColour);
        xScript.colourX = randomColour;



    }

	/// <summary>
	/// Gathers every cell whose colourX is col, waits until no removal is running, vibrates with
	/// the cell count, and removes them as one combination that does not count as a swipe.
	/// </summary>
	public IEnumerator ApplyCBomb(int col, float time)
	{
		List<GridCell> allSameColour = new List<GridCell> ();
		yield return new WaitForSeconds (0f);
		for (int i = 0; i < _gridCell.Count; i++)
		{
			if (_gridCell [i].colourX == col) 
			{
				allSameColour.Add (_gridCell [i]);
			}
		}
		while (shapeRemoving) 
		{
			yield return null;
		}
        VibrateManager._VM.Vibrate("Bonus", allSameColour.Count);
        StartCoroutine(ShapeFound (allSameColour, false));
	}

	/// <summary>
	/// Waits until no removal is running, then removes the given cells without counting a swipe.
	/// </summary>
	public IEnumerator ApplyCBonus(List<GridCell> _CellCombination)
	{		
		yield return new WaitForSeconds (0f);
		while (shapeRemoving)
		{
			yield return null;
		}		
		StartCoroutine(ShapeFound (_CellCombination, false));
		
	}

    private int numberOfSwipes = 0;
    internal int NumberOfSwipes
    {
        get
        {
            return numberOfSwipes;
        }
    }

    /// <summary>
    /// Pauses input while the restructure runs, then rebuilds the drop targets and hands input back
    /// to the player. The previous mode is saved in previousMode, but input is always reset to
    /// PLAYERINPUT here. The move check runs only while checkedShuffling is true.
    /// </summary>
    public IEnumerator ShapeFound(List<GridCell> CellCombination, bool fromSwiping)
    {
        if (fromSwiping)
        {
            numberOfSwipes++;
        }
        if (CellCombination.Count > 0)
        {
            lastColour = CellCombination[0].colourX;
        }
        _Game.previousMode = _Game.GameInputMode;
        _Game.GameInputMode = Game.PAUSED;
        shapeRemoving = true;
        yield return StartCoroutine(_GridRestructure.ShapeFound(CellCombination, fromSwiping));
        _FlowerStarManager.ShapeSwiped();

        hintTimer = 0f;

        CheckForBlocksAndArrange();
        FindAllFirstCells();
        _Game.GameInputMode = Game.PLAYERINPUT;

        if (checkedShuffling)
        {
            CheckAnyPlayerLocations();
        }


        shapeRemoving = false;

        EnableDrop();
    }

    #region SmushIceBlocks
    /// <summary>
    /// Appends to cols the column of each glass neighbour of gridCell; the same column can be added
    /// more than once, and cols must not be null.
    /// </summary>
    internal void CheckNeighbourIsHardGlass(GridCell gridCell, ref List<int> cols)
    {
        List<GridCell> getNeighbours = _Game._ShapeSwipe_.GetNeighbours(gridCell);
        for (int a = 0; a < getNeighbours.Count; a++)
        {
            if (getNeighbours[a].gridState == (int)GridStateNumbers.Glass_01 || getNeighbours[a].gridState == (int)GridStateNumbers.Glass_02 ||
                getNeighbours[a].gridState == (int)GridStateNumbers.Glass_03)
            {
                cols.Add(getNeighbours[a].column);
            }
        }
    }
    #endregion
    private void CheckForBlocksAndArrange()
    {

    }

    /// <summary>
    /// Lets ShapeManager check shapes again once a removal has finished.
    /// </summary>
    private void EnableDrop()
	{
		_ShapeManager.CheckingShape = false;
	}
}
