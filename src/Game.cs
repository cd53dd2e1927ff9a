/*
 * Runs the play loop of a level. MStart, MContinue and MReset call the managers in a fixed order
 * and then set input mode to PLAYERINPUT. GameManager calls MUpdate each frame while playing. Once
 * the round is ready, MUpdate polls the mouse button, raycasts once per press and hands the
 * touched object to a handler chosen by gameplayMode (normal, tutorial or rotating). Tutorial mode
 * is chosen for world "0", levels "0" and "1". EndProcess and EndProcessRestart stop input, wait
 * for the cell and exit animations, and end the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour
{
    [SerializeField]
    GameManager _GameManager;

    public PlaySoundChild playSoundChild;
    public PlaySoundChild playMusicChild;

    /// <summary>
    /// Set only by the first Game to run Awake. The static IsPlayingTutorial reads it, so it needs
    /// an awakened instance.
    /// </summary>
    static Game instance;
    public LevelMoodsManager _LevelMoodsManager;
    [SerializeField] RoundManager _RM;
    [SerializeField] WorldManager _WM;
    public TutorialHighlight _TutHL;
    [SerializeField] ShapeManager _ShapeManScript;
    [SerializeField] ShapeSwipe _ShapeSwipe;
    [SerializeField] XManager _XManScript;
    [SerializeField] Score _Score;
    [SerializeField] SoundBehaviours _Sound;
    public XLine _XLine;

    [SerializeField] GameGUI _gameGUI;
    [SerializeField] CannonFire _CFire;

    int playerShapeScore;
    int playerPointScore;

    /// <summary>
    /// rayCasted stays true while the button is held, so FindObject runs once per press. firstRay
    /// marks the press as not yet handled; each handler clears it once it has acted.
    /// </summary>
    bool firstRay = true;
    bool rayCasted;

    /// <summary>
    /// Object hit when the current press began, kept until release; null when the ray hit nothing.
    /// </summary>
    GameObject _TouchedObject;
    bool shapeSwiping;
    RaycastHit2D hit;

    public bool usingPowerUp;

    /// <summary>
    /// Starts as NEWROUNDPROCESS, which MUpdate ignores, so no input is handled until MStart,
    /// MContinue or MReset sets PLAYERINPUT.
    /// </summary>
    int gameInputMode = NEWROUNDPROCESS;
    public int previousMode = NEWROUNDPROCESS;

    /// <summary>
    /// One percent of the screen size in pixels, set in MStart. For example, a screen 1080 pixels
    /// wide gives 10.8.
    /// </summary>
    public static float widthPerc;
    public static float heightPerc;

    /// <summary>
    /// Holds one of the constants below. It picks the handler in UpdateTouchedObjects and the
    /// release step in NormalInput. This file assigns only NORMAL, TUTORIAL and ROTATING.
    /// </summary>
    public int gameplayMode;



    public const int NORMAL  = 0;
    public const int SWITCHING = 1;
    public const int BOMB = 2;
    public const int CBOMB = 3;
    public const int TUTORIAL = 4;
    public const int ACHEIVEMENTS = 5;
    public const int ROTATING = 6;

    /// <summary>
    /// Values for GameInputMode. MUpdate has cases for 0 to 3 and acts only on PLAYERINPUT.
    /// </summary>
    public const int PLAYERINPUT = 0;
    public const int PAUSED = 1;
    public const int XDROP = 2;
    public const int NEWROUNDPROCESS = 3;
    public const int ACHEIVEMENTSPROCESS = 5;
    /// <summary>
    /// Set true at the end of ReadyFromXMan. MUpdate gates input on it, and GameGUI uses it to
    /// decide whether to show the world and restart buttons.
    /// </summary>
    public bool RoundReady;

    public GameObject MenuBtn;

    internal int tutorialLevel;
    [SerializeField] BinuralBeatsManager _BinSoundManager;
    System.Action EndTutorialAction;
    public bool showingAcheivements;

	public float currenttimeScale;

    public bool shouldPause;

    public bool showingAd;

    public bool onTutorialSwape;
    bool PlayTutorialMode;
    public Camera mainCam;
    internal bool EndProcessing;

    /// <summary>
    /// Properties
    /// </summary>
    /// 
    public RoundManager _RM_
    {
        get { return _RM; }
    }

    public WorldManager _WM_
    {
        get { return _WM; }
    }

    public GameManager _GameManager_
    {
        get { return _GameManager; }
    }

    public ShapeSwipe _ShapeSwipe_
    {
        get { return _ShapeSwipe; }
    }

    public XManager _XManScript_
    {
        get { return _XManScript; }
    }

    /// <summary>
    /// The stored callback is invoked directly by EndTutorial for tutorial level 0 with
    /// endingCompleted true, so it must be set before that happens.
    /// </summary>
    internal void SetAutoWin(System.Action endTutorial)
    {
        EndTutorialAction = endTutorial;
    }

    public SoundBehaviours _Sound_ { get { return _Sound; }}
    public Score _Score_ { get { return _Score; } }

    public int GameInputMode
    {
        get
        {
            return gameInputMode;
        }
        set
        {
            gameInputMode = value;
        }
    }

    public bool ShapeSwiping
    {
        get { return shapeSwiping; }
        set { shapeSwiping = value; }
    }

    public bool IsPaused
    {
        get {
            return _GameManager.IsPaused;
        }
    }

    public GameGUI _GameGUI {
        get { return  _gameGUI; }
    }

    public bool IsPlayTutorial
    {
        get
        {
            return PlayTutorialMode;
        }
    }

    internal static bool IsPlayingTutorial
    {
        get
        {
            return instance.IsPlayTutorial;
        }
    }

    // ------------------------------------------------------------
    /// <summary>
    /// MANAGER FUNCITONS
    /// </summary>
    internal void MContinue()
    {
        // Used by GameMode.BeginGame after the first start. Unlike MStart, it skips the round
        // manager's MStart, Score.MStart, MenuUnPauseGame and the screen percentages.
        _RM.StartLevel();
        // Must come after StartLevel so that LevelID and WorldID already describe the new level.
        SetTutorialMode();
        _XManScript.MStart();
        _ShapeManScript.MStart();
        _GameManager.Begin();
        _BinSoundManager.BeginGame();
        GameInputMode = PLAYERINPUT;
        MenuBtn.SetActive(true);
    }
    // ------------------------------------------------------------

    private void Awake()
    {
        if(instance == null)
            instance = this;
    }

    /// <summary>
    /// Restarts the round rather than the level. MenuUnPauseGame also sets GameInputMode to
    /// PLAYERINPUT and MENUSTATE to INGAME, so a reset from the pause menu resumes play.
    /// </summary>
    internal void MReset()
    {
        SetTutorialMode();
        _RM.StartRoundReset();
        _XManScript.MStart();
        _ShapeManScript.MStart();
        GameInputMode = PLAYERINPUT;
        _GameManager.MenuUnPauseGame();
        MenuBtn.SetActive(true);
    }

    void SetTutorialMode ()
    {
        // Compares strings. For example, WorldID "0" with LevelID "1" gives tutorialLevel 1. For
        // any other level nothing changes here: the mode returns to NORMAL only through
        // ReadyFromXMan or EndTutorial.
        if ((_RM.LevelID == "0" && _RM.WorldID == "0") || (_RM.LevelID == "1" && _RM.WorldID == "0"))
        {
            if (_RM.LevelID == "1")
                tutorialLevel = 1;
            else if (_RM.LevelID == "0")
                tutorialLevel = 0;
            gameplayMode = TUTORIAL;
            PlayTutorialMode = true;
            // While shapeSwiping is true, GameGUI.ActivateInGameMenu does nothing, so the menu
            // stays closed until a release in NormalInput clears the flag.
            shapeSwiping = true;
        }
    }

    /// <summary>
    /// Tutorial levels wait for the tutorial highlight's MStart coroutine to finish before
    /// RoundReady turns true; other levels are ready at once.
    /// </summary>
    internal IEnumerator ReadyFromXMan ()
    {
        if ((_RM.LevelID == "0" && _RM.WorldID == "0") || (_RM.LevelID == "1" && _RM.WorldID == "0"))
        {
            SetTutorialMode();
            yield return StartCoroutine(_TutHL.MStart());
        }
        else
        {
            SetGameplayNormal();
        }
        RoundReady = true;
    }

    // ------------------------------------------------------------
    /// <summary>
    /// MANAGER FUNCITONS
    /// </summary>
    internal void MStart()
    {
        widthPerc = Screen.width / 100f;
        heightPerc = Screen.height / 100f;

        MenuBtn.SetActive(true);
        // The round manager's MStart runs before StartLevel, and SetTutorialMode runs after it,
        // because it reads the level IDs that StartLevel sets.
        _RM.MStart();
        _RM.StartLevel();
        SetTutorialMode();
        _BinSoundManager.BeginGame();
        _XManScript.MStart();
        _ShapeManScript.MStart();
        _Score.MStart();
        _GameManager.Begin();
        _GameManager.MenuUnPauseGame();

        GameInputMode = PLAYERINPUT;
    }
    // ------------------------------------------------------------

    public void EndTutorial (bool endingCompleted = true)
    {
        // Clearing PlayTutorialMode first makes this act only once per tutorial. With
        // endingCompleted false, the tutorial is left without calling the callback or showing the
        // goal text.
        if (PlayTutorialMode)
        {
            PlayTutorialMode = false;
            SetGameplayNormal();

            if (tutorialLevel == 0)
            {
                if(endingCompleted)
                    EndTutorialAction();
            }
            else
            {
                if (endingCompleted)
                    _RM_._Goal.ShowText();
            }
        }
    }

    public void SetGameplayNormal ()
    {
        gameplayMode = NORMAL;
    }

    #region Input functions
    
    private void NormalInput()
    {
        // This branch runs on the first frame the button is held. The same frame,
        // UpdateTouchedObjects then sees firstRay true, so the press is handled at once.
        if(Input.GetMouseButton(0) && !rayCasted)
        {
            _TouchedObject = FindObject();
            rayCasted = true;
            firstRay = true;
        }
        else if(!Input.GetMouseButton(0) && rayCasted)
        {
            // Release: a rotation in progress is ended unless its end is already running.
            // gameplayMode stays ROTATING, so UpdateTouchedObjects keeps calling RotatingUpdate
            // after the release.
            rayCasted = false;
            switch (gameplayMode)
            {
                case ROTATING:
                {
                        if (!_XManScript._CellRotation.EndRotatingCellsInProgress)
                        {
                            _XManScript._CellRotation.EndRotatingCells();
                        }
                    break;
                }
            }
            // Per-press state is cleared here, which also lets the in-game menu open again through
            // ShapeSwiping.
            _RM_._Goal.CloseEyes();
            _TouchedObject = null;
            shapeSwiping = false;
            firstRay = false;

        }
        // Runs every frame in PLAYERINPUT, including frames where the button is held.
        UpdateTouchedObjects();
    }

    /// <summary>
    /// Called each frame by GameManager while it is INGAME and PLAYING. Only PLAYERINPUT does any
    /// work, and nothing runs while achievements are shown.
    /// </summary>
    public void MUpdate()
    {
        #region IF PAUSE NOT ACTIVE

        if (!showingAcheivements)
        {
            switch (GameInputMode)
            {
                // <--------- 0 player input
                case PLAYERINPUT:
                    {
                        // XManager.MUpdate is also held back until the round is ready and not
                        // shuffling.
                        if (RoundReady && !_XManScript.Shuffling)
                        {
                            NormalInput();
                            _XManScript.MUpdate();
                        }
                        break;
                    }
                case PAUSED:
                    {
                        // nothing atm

                        break;
                    }

                // <--------- 2 Dropping process
                case XDROP:
                    {
                        
                        break;
                    }
                case NEWROUNDPROCESS:
                    {
                        // nothing atm
                        break;
                    }
            }
        }



        #endregion
    }

    

    /// <summary>
    /// A swipe starts only when the touched item has a cell and isBelowSlide is false; otherwise
    /// firstRay stays set. The item's colour becomes the shape colour, its cell becomes the first
    /// combination entry, and the line starts at that cell's background position.
    /// </summary>
    void StartShapeSwiping (X xSCRIPT)
    {

        if (xSCRIPT.Cell_ != null)
        {
            if (!xSCRIPT.isBelowSlide)
            {
                shapeSwiping = true;
                firstRay = false;
                _ShapeManScript.shapeColour = xSCRIPT.colourX;
                _RM_._Goal.OpenEyes(xSCRIPT.colourX);
                _ShapeSwipe.firstX = xSCRIPT;
                xSCRIPT.OpenEyes();
                _ShapeSwipe_.AddCombination(xSCRIPT.Cell_);
                _XLine.StartLine(xSCRIPT.Cell_.background.position);
            }    
        }
    }



    /// <summary>
    /// Marks a swipe in progress and adds the touched object's X component to ShapeSwipe as a swap
    /// cell.
    /// </summary>
    void SwitchX (GameObject _x)
    {
        shapeSwiping = true;
        X xSCRIPT = _x.GetComponent<X>();

        firstRay = false;

        _ShapeSwipe.AddSwapCell(xSCRIPT);
    }

    
    /// <summary>
    /// ROTATING calls RotatingUpdate whether or not an object is touched, so a rotation keeps
    /// updating after release until CellRotation finishes it.
    /// </summary>
    void UpdateTouchedObjects ()
    {
        #region If touched something
        if (_TouchedObject != null)
        {
            switch (gameplayMode)
            {
                case NORMAL:
                    {
                        NormalGamePlay();
                        break;
                    }
                case ROTATING:
                    {
                        _XManScript._CellRotation.RotatingUpdate();
                    }
                    break;
                case TUTORIAL:
                    {
                        TutGamePlay();
                        break;
                    }
            }
        }
        #endregion
        #region EndRotation
        else if(gameplayMode == ROTATING)
        {
            _XManScript._CellRotation.RotatingUpdate();
        }
        #endregion
    }

    /// <summary>
    /// Mirrors NormalGamePlay but follows the tutorial's expected input. For Tap, the cell must
    /// pass CheckCellLocations; for User, any filled cell starts a swipe. An empty cell reacts only
    /// to Tap, and only in currentTapColumn.
    /// </summary>
    void TutGamePlay()
    {
        if (_TouchedObject.tag == "XB" && firstRay)
        {
            X nextX = _TouchedObject.GetComponent<XBackground>()._X_;
            
            if (nextX != null)
            {
                if (_TutHL.GetCurrentTutInput == TutorialHighlight.PlayerInput.Tap)
                {
                    GridCell cell = _TouchedObject.GetComponent<XBackground>()._GridCell;
                    if (_TutHL.CheckCellLocations(cell.row, cell.column))
                    {
                        StartShapeSwiping(nextX);
                    }
                }
                else if (_TutHL.GetCurrentTutInput == TutorialHighlight.PlayerInput.User)
                {
                    StartShapeSwiping(nextX);
                }
            }
            // NOGO
            else if (_TutHL.GetCurrentTutInput == TutorialHighlight.PlayerInput.Tap)
            {
                if (_XManScript.GridCells.Contains(_TouchedObject.GetComponent<XBackground>()._GridCell))
                {
                    for (int i = 0; i < _XManScript.FirstCells.Count; i++)
                    {
                        if (_TouchedObject.GetComponent<XBackground>()._GridCell.column == _TutHL.currentTapColumn)
                        {
                            if (_XManScript.FirstCells[i].column == _TouchedObject.GetComponent<XBackground>()._GridCell.column)
                            {
                                // The feedback and TappedComplete only happen when the cannon can
                                // fire and is idle. The target is set and OverRideFire(false) is
                                // called either way.
                                if (_CFire.canShoot && !_CFire.isShooting)
                                {
                                    _XManScript.NonUsedCellFeedback(_TouchedObject.GetComponent<XBackground>()._GridCell);
                                    _TutHL.TappedComplete();
                                }
                                _CFire.TargetGridCell = _XManScript.FirstCells[i];
                                _CFire.OverRideFire(false);
                                break;
                            }
                        }
                    }
                }
            }
            // Cleared whatever the outcome, so a tutorial press triggers at most one action.
            firstRay = false;
        }
    }

    internal void TutorialHighlightComplete()
    {
        _TutHL.SwipeComplete();
    }

    /// <summary>
    /// A filled cell starts a swipe. An empty grid cell either aims the cannon (a non-trapped seed
    /// cell) or, in state Rotation_0, starts a rotation. Both paths are refused while that column
    /// is sliding.
    /// </summary>
    void NormalGamePlay()
    {
        if (_TouchedObject.tag == "XB" && firstRay)
        {
            XBackground touchedBackground = _TouchedObject.GetComponent<XBackground>();
            if (touchedBackground._X_ != null)
            {
                StartShapeSwiping(touchedBackground._X_);
            }
            else
            {
                
                if (_XManScript.GridCells.Contains(touchedBackground._GridCell))
                {
                    if (XManager.IsNonTrappedSeedCell(touchedBackground._GridCell.gridState))
                    {

                        // Finds the FirstCells entry in the touched column and stops at the first
                        // match. If no entry matches, nothing fires.
                        for (int i = 0; i < _XManScript.FirstCells.Count; i++)
                        {
                            if (_XManScript.FirstCells[i].column == touchedBackground._GridCell.column && !_XManScript._ColsActiveInSliding.Contains(touchedBackground._GridCell.column))
                            {
                                if (_CFire.canShoot && !_CFire.isShooting)
                                {
                                    // do first X feedback
                                    _XManScript.NonUsedCellFeedback(touchedBackground._GridCell);
                                }

                                _CFire.TargetGridCell = _XManScript.FirstCells[i];
                                _CFire.OverRideFire(false);
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (!_XManScript._ColsActiveInSliding.Contains(touchedBackground._GridCell.column))
                        {
                            if (touchedBackground._GridCell.gridState == (int)XManager.GridStateNumbers.Rotation_0)
                            {
                                _XManScript._CellRotation.BeginRotatingCells(ref touchedBackground);
                                // From here on, UpdateTouchedObjects routes every frame to
                                // RotatingUpdate until gameplayMode changes.
                                gameplayMode = ROTATING;
                            }
                        }
                    }
                    // Cleared only for cells in GridCells. A touch on an object that is not an
                    // "XB" cell leaves firstRay set, so this handler runs again on each frame of
                    // the press.
                    firstRay = false;
                }
            }

        }
    }

    public GameObject FindObject()
    {
        // A 2D raycast with a zero direction tests only the point under the pointer, turned into
        // world space by mainCam.
        hit = Physics2D.Raycast(mainCam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        if (hit.collider != null)
        {
            return hit.collider.gameObject;
        }

        return null;
    }

    #endregion
    #region UI control
    public void BackToMainMenu()
    {
        _RM.BackToMainMenu();
    }

    public void RestartLvlClicked()
    {
        StartCoroutine(_RM.MenuRestartLevel());
    }
    #endregion
    #region End Level Functions

    /// <summary>
    /// Sets gameInputMode directly, without going through GameManager, so the menu state stays
    /// unchanged. The tutorial end is started without waiting. The three XManager coroutines then
    /// run one after another before clip 13 plays. EndProcessing is true throughout.
    /// </summary>
    internal IEnumerator EndProcessRestart ()
    {
        _BinSoundManager.EndGame();
        EndProcessing = true;
        gameInputMode = PAUSED;

        if (PlayTutorialMode)
        {
            StartCoroutine(_TutHL.EndTutorial(false));
        }

        yield return _XManScript.StartCoroutine(_XManScript.AnimateCells(false));
        yield return _XManScript.StartCoroutine(_XManScript.AnimateXOut());

        // Actions at erasing all Xs:
        yield return _XManScript.StartCoroutine(_XManScript.EndLevel());
        playSoundChild.PlayClip(13);
        EndProcessing = false;
        yield return null;
    }
    
    /// <summary>
    /// EndLevel is started but not waited on, so the steps after it overlap with it. A win waits 2
    /// seconds before pausing and playing music. A loss pauses at once, ends any tutorial quietly,
    /// starts the world manager's progress animation and plays clip 13.
    /// </summary>
    internal IEnumerator EndProcess(bool won)
    {
        _BinSoundManager.EndGame();
        EndProcessing = true;
        gameInputMode = PAUSED;
        
        MenuBtn.SetActive(false);
        yield return _XManScript.StartCoroutine(_XManScript.AnimateCells(false));
        yield return _XManScript.StartCoroutine(_XManScript.AnimateXOut());

        // Actions at erasing all Xs:
        _XManScript.StartCoroutine(_XManScript.EndLevel());
	
        if (won)
        {
            yield return new WaitForSeconds(2f);
            _GameManager.MenuPauseGame();
            playMusicChild.PlayClip(10);
            _LevelMoodsManager.PlayWorldSound();
        }
        else
        {
            if (PlayTutorialMode)
            {
                StartCoroutine(_TutHL.EndTutorial(false));
            }
            _GameManager.MenuPauseGame();

            playMusicChild.PlayClip(10);
            _LevelMoodsManager.PlayWorldSound();
            _WM.StartCoroutine(_WM.SetUIGuideProgAnim());
            playSoundChild.PlayClip(13);
        }

        EndProcessing = false;
        yield return null;
    }

    #endregion
}
