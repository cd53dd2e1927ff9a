/*
 * Holds the seven swipe shapes, keeps a queue of upcoming target shapes, and decides whether a
 * player's list of swipe directions matches the target at the head of that queue. Awake builds
 * every Shape from its table of direction sequences. MStart filters the shapes the chosen level
 * allows and fills the queue with the level's ten starting shapes. Each found shape then drops the
 * head and appends a weighted random pick. ShapeSwipe passes direction lists in while dragging
 * through CheckCorrectShape and on release through CheckShape, and checkedShapeAndCorrect carries
 * a match from the first call to the second until Reset clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

[RequireComponent (typeof(ShapeSwipe))]
public class ShapeManager : MonoBehaviour {


    /// <summary>
    /// Order must match the ShapeNumbers enum: CheckAvailableShapes turns names into indices with
    /// Array.IndexOf and casts those indices to ShapeNumbers, and TargetShape reads a name by the
    /// queued index, so "3Line" sits at index 6, the position of ThreeLine.
    /// </summary>
    public static string[] _ShapeNames = new string[] {
        "Square",
        "Z",
        "Line",
        "L",
        "Corner",
        "Dash",
        "3Line"
    };

    [SerializeField]
    private Shape CurrentShapeNow;
    [SerializeField]
    private XManager XManagerScript;
    [SerializeField]
    private ShapeSwipe _ShapeSwipe;
	[SerializeField]
	private Game _Game;
    [SerializeField]
    private RoundManagerChecks _RMC;
    
    /// <summary>
    /// Indexed by (int)ShapeNumbers; each slot is filled once by the Add methods called from Awake,
    /// so anything reading it before Awake sees null entries.
    /// </summary>
    private Shape[] _Shapes = new Shape[7];

    /// <summary>
    /// Shapes that RandomShape may queue three or more times in a row; any other shape is taken out
    /// of the candidates after appearing twice consecutively.
    /// </summary>
    private ShapeNumbers[] ShapeNumbersAllowedMoreThanTwo = new ShapeNumbers[]
    {
        ShapeNumbers.Dash,
        ShapeNumbers.Corner,
        ShapeNumbers.ThreeLine
    };

    internal Shape[] _Shapes_ { get { return _Shapes; } }

    private bool IsAllowedMoreThanTwo(ShapeNumbers shape)
    {
        for (int i = 0; i < ShapeNumbersAllowedMoreThanTwo.Length; i++)
        {
            if (ShapeNumbersAllowedMoreThanTwo[i] == shape)
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Direction of one move between adjacent cells; ShapeSwipe treats a move to row + 1 as up and
	/// to row - 1 as down, so rows count upward.
	/// </summary>
	public enum direction
	{
		down,
		up,
		left,
		right
	}
	/// <summary>
	/// The numeric values double as indices into _Shapes, shapesAllowed and _ShapeNames, so this
	/// order must stay in step with those arrays.
	/// </summary>
	public enum ShapeNumbers
	{
		Square,
		Z,
        Line,
		L,
        Corner,
        Dash,
        ThreeLine
	}

    public int shapeColour;
    /// <summary>
    /// Per-shape switch read by CheckingTheShape; DisableShape turns one off so that target can no
    /// longer be matched, and RoundReset turns all seven back on.
    /// </summary>
    private bool[] shapesAllowed = new bool[7] {
        true,
        true,
        true,
        true,
        true,
        true,
        true
    };

    private bool checkingShape;
    /// <summary>
    /// Set when CheckingTheShape finds a match, possibly mid-drag, and read by CheckShape on
    /// release to accept the swipe without rechecking; cleared by Reset or by a swipe whose length
    /// is out of range.
    /// </summary>
    public bool checkedShapeAndCorrect;
    private int maxRangeRange;

    public bool CheckingShape { get { return checkingShape; } set { checkingShape = value; } }
    /// <summary>
    /// These read the queue head, so they throw while _nextShape is empty, as it is before
    /// SetNormalCols has filled it.
    /// </summary>
    public string TargetShape { get { return _ShapeNames[_nextShape[0]]; } }
    public ShapeSwipe _ShapeSwipe_ { get {return _ShapeSwipe;}}
    public int ShapeNum { get { return _nextShape[0]; }}
    public Shape CurrentShape { get { return _Shapes[_nextShape[0]]; } }

    /// <summary>
    /// Queue of upcoming target shape indices with the current target at index 0. SetNormalCols
    /// fills it with ten entries and FoundShape removes one and appends one, so its length stays at
    /// ten.
    /// </summary>
    private List<int> _nextShape = new List<int>();

    public Shape GetShapeByType(ShapeNumbers shapeNum)
    {
        return _Shapes[(int)shapeNum];
    }

    /// <summary>
    /// Returns the shape number, not the swipe count, of the available shape needing the fewest
    /// swipes. Because the test is &lt;=, ties go to the later entry: if Corner and ThreeLine both
    /// reported 2, ThreeLine would win. With no available shapes, or none at or below 10, the
    /// result is 0 (Square).
    /// </summary>
    internal int GetLowestValue
    {
        get { int lowestVal = 10;
            int shapeNum = 0;
            for (int i = 0; i < availableShapesByShapes.Count; i++)
            {
                if (GetShapeByType(availableShapesByShapes[i]).lowestShapeNumSwipes <= lowestVal)
                {
                    lowestVal = GetShapeByType(availableShapesByShapes[i]).lowestShapeNumSwipes;
                    shapeNum = (int)availableShapesByShapes[i];
                }
            }

            return shapeNum;
        }
    }

    /// <summary>
    /// Indices of the shapes the current level permits, in _ShapeNames order; RandomShape draws
    /// only from these.
    /// </summary>
    private List<int> availableShapes = new List<int>();

    /// <summary>
    /// The same shapes as availableShapes, as enum values, aligned entry for entry.
    /// </summary>
    private List<ShapeNumbers> availableShapesByShapes = new List<ShapeNumbers>();

    internal List<int> AvailableShapes { get { return availableShapes; } }

    void Awake()
    {
        // Shapes are built in Awake, so _Shapes is filled before any Start method runs.
        _ShapeSwipe = GetComponent<ShapeSwipe>();
        AddPossibleShapes();
    }

    /// <summary>
    /// CheckAvailableShapes reads _RMC.chosenLevel, so the level must be chosen before this runs;
    /// the queue is then rebuilt from the level's starting shapes.
    /// </summary>
    internal void MStart()
    {
        CheckAvailableShapes();
        _nextShape.Clear();
        
        SetNormalCols();
    }


    private void SetNormalCols()
    {
        int a = 0;
        // The out parameter replaces this array. The loop then reads ten entries, so
        // LoadStartingShapes has to supply at least ten or the read throws.
        int[] _LoadedShapes = new int[10];
        _Game._XManScript_._GridLevel.LoadStartingShapes(out _LoadedShapes);

        _nextShape.Clear();
        for (; a < 10; a++)
        {
            _nextShape.Add(_LoadedShapes[a]);
            // Only the first loaded shape, which is the current target, is handed to
            // InitiateShapes.
            if (a == 0)
            {
                _Game._GameGUI._TargetShapes.InitiateShapes(_LoadedShapes[a]);
            }
        }
    }

    private void AddPossibleShapes()
    {
        AddSquare();
        AddZ();
        AddLine();

        AddL();
        AddCorner();
        AddDash();
        Add3Line();
    }

    /// <summary>
    /// Starts from all seven names, removes each excluded name, then maps the survivors back to
    /// indices. List.Remove drops only the first match and ignores names it does not find, so a
    /// misspelt exclusion leaves that shape in play. Example: excluding "Z" and "L" leaves indices
    /// 0, 2, 4, 5, 6.
    /// </summary>
    internal void CheckAvailableShapes()
    {
        availableShapesByShapes.Clear();
        availableShapes.Clear();
        LevelStatManager.LevelInfo LI = _RMC.chosenLevel;
        List<string> tempNames = new List<string>();
        for (int i = 0; i < _ShapeNames.Length; i++)
        {
            tempNames.Add(_ShapeNames[i]);
        }

        for (int i = 0; i < LI.shapesNOTToInclude.Length; i++)
        {
            tempNames.Remove(LI.shapesNOTToInclude[i]);
        }

        for (int i = 0; i < tempNames.Count; i++)
        {
            availableShapes.Add(System.Array.IndexOf(_ShapeNames, tempNames[i]));
            // availableShapes[i] was added just above, so this cast keeps the two lists aligned
            // index for index.
            availableShapesByShapes.Add((ShapeNumbers)availableShapes[i]);
        }

        StartCoroutine(_Game._GameGUI._TargetShapes.SetInitiateShapes());
    }

    private void AddSquare()
    {
        // Each row is a closed loop of four moves around a 2x2 block, turning either way from each
        // starting move. The first three moves already visit all four cells and the fourth returns
        // to the start; the int array lists both counts.
        direction[,] combinations = new direction[8, 4]
        {
            {direction.right, direction.down, direction.left, direction.up },
            {direction.down, direction.left, direction.up, direction.right },
            {direction.left, direction.up, direction.right, direction.down},
            {direction.up, direction.right, direction.down, direction.left},
            {direction.right, direction.up, direction.left, direction.down },
            {direction.up, direction.left, direction.down, direction.right },
            {direction.left, direction.down, direction.right, direction.up},
            {direction.down, direction.right, direction.up, direction.left}
        };
        // The count argument equals the number of rows in the table, as it does for every other
        // shape below.
        _Shapes[(int)ShapeNumbers.Square] = new Shape(ShapeNumbers.Square, combinations, 8, new int[] { 3, 4 }, 3, 4, 45);
    }

    
    private void AddZ()
    {
        // Two parallel moves joined by one perpendicular move, in eight orientations.
        direction[,] combinations = new direction[8,3]
        {
            {direction.down, direction.right, direction.down },
            {direction.right, direction.up, direction.right },
            {direction.up, direction.left, direction.up},
            {direction.left, direction.down, direction.left},
            {direction.up, direction.right, direction.up},
            {direction.down, direction.left, direction.down},
            {direction.right, direction.down, direction.right },
            {direction.left, direction.up, direction.left}
        };
        _Shapes[(int)ShapeNumbers.Z] = new Shape(ShapeNumbers.Z, combinations, 8, new int[] { 3 }, 3, 3, 55);
    }

    private void AddLine()
    {
        // Straight runs of three moves in each direction, covering four cells; Add3Line uses runs
        // of two moves, covering three cells.
        direction[,] combinations = new direction[4,3]
        {
            {direction.down, direction.down, direction.down },
            {direction.up, direction.up, direction.up },
            {direction.left, direction.left, direction.left},
            {direction.right, direction.right, direction.right}
        };
        _Shapes[(int)ShapeNumbers.Line] = new Shape(ShapeNumbers.Line, combinations, 4, new int[] { 3 }, 3, 3, 65);
    }

    private void Add3Line()
    {
        direction[,] combinations = new direction[4, 2]
        {
            {direction.down, direction.down },
            {direction.up, direction.up},
            {direction.left, direction.left},
            {direction.right, direction.right}
        };
        _Shapes[(int)ShapeNumbers.ThreeLine] = new Shape(ShapeNumbers.ThreeLine, combinations, 4, new int[] { 2 }, 2, 2, 80);
    }

    private void AddL()
    {
        // Two moves one way plus one perpendicular move, with the single move either first or
        // last: 4 directions, 2 turns and 2 orders give the 16 rows.
        direction[,] combinations = new direction[16, 3]
        {
            {direction.down, direction.down, direction.right },
            {direction.down, direction.left, direction.left},
            {direction.right, direction.down, direction.down },
            {direction.up, direction.right, direction.right},
            {direction.left, direction.up, direction.up},
            {direction.right, direction.right, direction.up},
            {direction.up, direction.up, direction.left},
            {direction.left, direction.left, direction.down},
            {direction.down, direction.down, direction.left},
            {direction.right, direction.right, direction.down},
            {direction.up, direction.up, direction.right },
            {direction.left, direction.left, direction.up},
            {direction.left, direction.down, direction.down},
            {direction.down, direction.right, direction.right},
            {direction.right, direction.up, direction.up },
            {direction.up, direction.left, direction.left}
        };
        _Shapes[(int)ShapeNumbers.L] = new Shape(ShapeNumbers.L, combinations, 16, new int[] {3}, 3, 3, 70);
    }

    private void AddCorner()
    {
        // Two perpendicular moves, covering all eight ordered pairs.
        direction[,] combinations = new direction[8, 2]
        {
            {direction.right, direction.up },
            {direction.right, direction.down},
            {direction.down, direction.left},
            {direction.down, direction.right},
            {direction.left, direction.up },

            {direction.left, direction.down},
            {direction.up, direction.left},
            {direction.up, direction.right}
        };
        _Shapes[(int)ShapeNumbers.Corner] = new Shape(ShapeNumbers.Corner, combinations, 8, new int[] { 2 }, 2, 2, 80);
    }

    private void AddDash()
    {
        // A single move, so any one-step swipe in any direction fits this table.
        direction[,] combinations = new direction[4, 1]
        {
            {direction.right },
            {direction.left},
            {direction.up },
            {direction.down}
        };
        _Shapes[(int)ShapeNumbers.Dash] = new Shape(ShapeNumbers.Dash, combinations, 4, new int[] { 1 }, 1,1,100);
    }

    void Update()
    {
        if (Input.GetKeyUp("i"))
        {
            FoundShape();
        }
    }

    /// <summary>
    /// Drops the current target, appends a random one, then shows the new head. RandomShape reads
    /// the last two entries, so the queue needs at least two entries after the removal.
    /// </summary>
    void FoundShape()
    {
		_Game._Sound_.PlaySplat ();
        CheckingShape = false;
        _nextShape.RemoveAt(0);
        RandomShape();
        StartCoroutine(_Game._GameGUI._TargetShapes.ShowNextShape(_nextShape[0]));
    }

    void RandomShape()
    {
        // The candidate pool is a copy, so removing a shape for this one draw leaves
        // availableShapes intact.
        List<int> avS = new List<int>();
        avS.AddRange(availableShapes);

        // If the two most recently queued shapes are equal and that shape is not in
        // ShapeNumbersAllowedMoreThanTwo, it leaves the pool. The exception is when it is the only
        // available shape, so this step never empties the pool.
        if (_nextShape[_nextShape.Count - 1] == _nextShape[_nextShape.Count - 2])
        {
            int lastNum = _nextShape[_nextShape.Count - 1];
            if (!IsAllowedMoreThanTwo((ShapeNumbers)lastNum))
            {
                if (availableShapes.Count > 1)
                    avS.Remove(lastNum);
            }
        }

        int minRange = 0;
        int totalChance = 0;
        // Cumulative weights: each candidate's range runs from the running total before it to the
        // total after it. With two candidates weighted 45 and 55, the ranges are [0,45] and
        // [45,100].
        for (int i = 0; i < avS.Count; i++)
        {
            minRange = totalChance;
            totalChance += _Shapes[(avS[i])].GetRandomChance();
            _Shapes[(avS[i])].SetRandomRange(minRange, totalChance);
        }

        // Integer Random.Range excludes its upper bound, so rand runs from 0 to totalChance - 1.
        // Range ends are shared and tested inclusively, and the loop does not stop at a hit, so a
        // boundary roll goes to the later candidate: in the example, 45 picks the second. A roll
        // matching nothing leaves pickedIndex at 0.
        int rand = Random.Range(0, totalChance);
        int pickedIndex = 0;
        for (int i = 0; i < avS.Count; i++)
        {
            if (rand >= _Shapes[(avS[i])].GetRandomRangeMin() && rand <= _Shapes[(avS[i])].GetRandomRangeMax())
            {
                pickedIndex = i;
            }
        }
        
        _nextShape.Add(avS[pickedIndex]);
    }

    /// <summary>
    /// Only CheckingTheShape reads this flag, and RoundReset restores it.
    /// </summary>
    public void DisableShape(int shape)
    {
        shapesAllowed[shape] = false;
    }

    /// <summary>
    /// Called during a drag once there are enough moves; it only vibrates on a match, but the call
    /// also sets checkedShapeAndCorrect for CheckShape to use on release.
    /// </summary>
    public void CheckCorrectShape(List<direction> combination, List<GridCell> cellCombination)
    {
        if (CheckingTheShape(combination, cellCombination))
        {
            VibrateManager._VM.Vibrate("SwipeCorrect", 1);
        }
    }

    /// <summary>
    /// Lengths outside the target's lowest to highest swipe counts are rejected at once and clear
    /// checkedShapeAndCorrect. Otherwise each row is tried for each allowed length, move by move
    /// from the first, and a mismatch zeroes the count and moves on. Example: for a target whose
    /// only length is 3, with lowest and highest both 3, the swipe down, down, down against a row
    /// of down, down, down reaches three matches and returns true on the third move.
    /// </summary>
    public bool CheckingTheShape(List<direction> combination, List<GridCell> cellCombination)
    {
        bool tc = false;
        int matchedMoves = 0;
        direction[] chk = new direction[combination.Count];
        int highestShapeNum = CurrentShape.highestShapeNumSwipes;
        int lowestShapeNum = CurrentShape.lowestShapeNumSwipes;

        if (combination.Count >= lowestShapeNum && combination.Count <= highestShapeNum)
        {

            for (int c = 0; c < combination.Count; c++)
            {
                chk[c] = combination[c];
            }

            int id = _nextShape[0];
            for (int i = 0; i < _Shapes[id].numberOfCombination; i++)
            {
                // A disabled target skips every row, so the call falls through to return false.
                if (shapesAllowed[id])
                {
                    if (tc)
                    {
                        break;
                    }
                    for (int lenc = 0; lenc < _Shapes[id].combinationLength.Length; lenc++)
                    {
                        if (tc)
                        {
                            break;
                        }
                        for (int len = 0; len < _Shapes[id].combinationLength[lenc]; len++)
                        {
                            if (tc)
                            {
                                break;
                            }
                            if (_Shapes[id].swipeCombination[i, len] == chk[len])
                            {
                                matchedMoves++;
                                if (matchedMoves >= chk.Length && matchedMoves == _Shapes[id].combinationLength[lenc])
                                {
                                    // When the target has one fixed length, reaching it is enough.
                                    if (lowestShapeNum == highestShapeNum)
                                    {
                                        checkedShapeAndCorrect = true;
                                        return true;
                                    }
                                    else
                                    {
                                        if (matchedMoves >= lowestShapeNum && chk.Length == highestShapeNum)
                                        {
                                            if (_Shapes[id].swipeCombination[i, len + 1] == chk[len + 1])
                                            {
                                                checkedShapeAndCorrect = true;
                                                return true;
                                            }
                                        }
                                        else
                                        {
                                            checkedShapeAndCorrect = true;
                                            return true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                matchedMoves = 0;
                                break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            checkedShapeAndCorrect = false;
            return false;
        }
        
        // A swipe of valid length that matches no row returns false without clearing
        // checkedShapeAndCorrect, so a match recorded earlier in the same drag still counts in
        // CheckShape.
        return false;
    }

    /// <summary>
    /// Called on release. A match already recorded during the drag is accepted directly, and
    /// otherwise the list is checked once more. FoundShape runs before ShapeFound starts, so the
    /// queue has already moved on by then. Only the first branch advances the tutorial highlight.
    /// </summary>
    public void CheckShape(List<direction> combination, ref List<GridCell> cellCombination)
    {
        if (checkedShapeAndCorrect)
        {
            FoundShape();
            StartCoroutine(XManagerScript.ShapeFound(cellCombination, true));
            VibrateManager._VM.Vibrate("NormalSwipe", cellCombination.Count);
            if (_Game.IsPlayTutorial)
            {
                if (_Game._TutHL.GetCurrentTutInput == TutorialHighlight.PlayerInput.Both || _Game._TutHL.GetCurrentTutInput == TutorialHighlight.PlayerInput.User)
                {
                    _Game.TutorialHighlightComplete();
                }
            }
            _RMC.ShapeSwiped();

        }
        else if (CheckingTheShape(combination, cellCombination))
        {
            FoundShape();
            StartCoroutine(XManagerScript.ShapeFound(cellCombination, true));
            VibrateManager._VM.Vibrate("NormalSwipe", cellCombination.Count);
            _RMC.ShapeSwiped();
        }
        else
        {
			_Game._GameGUI._TargetShapes.WrongShape ();
            // A closed loop visits its start cell twice, so duplicates are removed and each tile
            // is switched off once.
            List<GridCell> uniqueList = cellCombination.Distinct().ToList();
            Reset();
            for (int i = 0; i < uniqueList.Count; i++)
            {
                uniqueList[i]._X_.SwipeOff();
            }
        }
    }

    /// <summary>
    /// Clears the match flag and the swipe state. ShapeSwipe.ResetShapeSwipping calls it after
    /// every finished or aborted drag, and a wrong shape calls it here as well.
    /// </summary>
    public void Reset()
    {
        checkedShapeAndCorrect = false;
        CheckingShape = false;
		_Game.ShapeSwiping = false;
    }

    /// <summary>
    /// Sets shapesAllowed entries 0–6 back to true.
    /// </summary>
    public void RoundReset()
    {
        shapesAllowed[0] = true;
        shapesAllowed[1] = true;
        shapesAllowed[2] = true;
        shapesAllowed[3] = true;
        shapesAllowed[4] = true;
        shapesAllowed[5] = true;
        shapesAllowed[6] = true;
    }
}
