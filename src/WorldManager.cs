/*
 * Runs the world-select and level-select screens. It waits for online save data to finish loading,
 * then gathers the World components under a parent transform, restores locally saved flags, and
 * moves the camera and UI animators between world view, level view and in-game as the player picks
 * worlds, levels and dreams. Worlds report back through delegates handed to them in FindWorlds.
 * Long visual sequences run as coroutines that turn world buttons off and turn them back on when
 * they end. Star results sit in one dictionary keyed by world and level; it is merged with online
 * values, keeping the higher value per star, and sent out through the action given to
 * SetSaveLevelAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WorldManager : MonoBehaviour, SavingScript {
    /// <summary>
    /// Screen state shared by the back button, the game GUI and every World; TestLoadedComplete
    /// reads backButton.Mode to decide which screen to redraw after a login.
    /// </summary>
    public enum WorldBtnMode {
        World,
        Level,
        InGame
    }
    [SerializeField]
    private WorldBackButton backButton;

    [SerializeField]
    private Button unlockBtn;

    [SerializeField]
    private RectTransform worldParent;

    [SerializeField]
    private Animator _Anim;

    [SerializeField]
    private Sprite[] worldImages;

    /// <summary>
    /// Set by SetPurchaseMethod and run by ActivatePurchase when the unlock button is clicked.
    /// </summary>
    private UnityEngine.Events.UnityAction action1;

    [SerializeField]
    private LevelMoodsManager _LevelMoodsManager;

    /// <summary>
    /// Filled by FindWorlds in worldParent child order; each index equals the pos handed to that
    /// World's MStart.
    /// </summary>
    private World[] _Worlds;

    [SerializeField]
    private Purchaser _Purchaser;

    [SerializeField]
    private RuyaInWorld _RUYA;

    [SerializeField]
    private RuyaInGame _RUYAInGame;

    public Animator _CamAnim;

    /// <summary>
    /// Number of unlocked worlds as last counted by CountUnlocked; worldProgress is this minus one,
    /// so it reads -1 before the first count.
    /// </summary>
    private int unlockedCount = 0;

    public UIGuideProgress _uiGuideProgress;

    [SerializeField]
    private RoundManager _RoundManager;

    /// <summary>
    /// Takes world, level, the star dictionary and a flag; SaveAgain passes true and
    /// Level_Complete_Action passes false.
    /// </summary>
    private Action<int, int, Dictionary<string, int[]>, bool> saveLevelOnline;

    public Color[] ArrowColours;

    [SerializeField]
    private GameGUI _GameGui;
    

    /// <summary>
    /// Numeral labels passed by ref to every World's MStart.
    /// </summary>
    string[] worldNumValues = new string[] {
        "I", "II", "III", "IV", "V", "VI", "VII", "VIII"
    };
    /// <summary>
    /// Flower icons, hover over and selected
    /// </summary>

    public Sprite[] flowerStars;


    /// <summary>
    /// Bottom right player progress arrows
    /// </summary>
    public ArrowPointer[] Arrows;

    /// <summary>
    /// Keys come from starKeyGen, e.g. world 2 level 5 gives "flower_w2_l5"; each value holds one
    /// entry per star.
    /// </summary>
    private Dictionary<string, int[]> collectedStars = new Dictionary<string, int[]>();

    private World selectedWorld;

    /// <summary>
    /// Index of the level inside selectedWorld. Level_Selected sets it only after its transition,
    /// and Level_Complete_Action reads it.
    /// </summary>
    private int selectedLevelNum;

    [SerializeField]
    private Game _Game;

    private World _savedWorld;

    /// <summary>
    /// Cleared while Level_Complete_Action plays, so OpenWorld and LevelSelected ignore clicks
    /// until it ends.
    /// </summary>
    private bool allowInput = true;


    private bool completedGame = false;

    public float timeFromLevelToWorld;

    [SerializeField]
    private DreamParent _Dream;

    public float planetToLevelWaitingTime;

    /// <summary>
    /// World shown at start; stored on its own in currentWorldSelected.es, and LoadMethod raises it
    /// to the online saved world number when that is higher.
    /// </summary>
    int currentWorldSelected = 0;

    /// <summary>
    /// Set when finishing a world unlocks the next one; Open_Level compares it to the opened world
    /// to refresh the mood background as newly purchased.
    /// </summary>
    private int worldJustUnlocked = -1;

    bool purchasedGame = false;

    /// <summary>
    /// Counts only the leading run of unlocked worlds and stops at the first locked one. For
    /// example, unlocked, unlocked, locked, unlocked counts 2 and returns 1. If world 0 is locked
    /// it returns -1. CountUnlocked differs: it counts every unlocked world.
    /// </summary>
    private int CurrentWorldProgress {
        get {
            int unlockedWorlds = 0;
            for (int i = 0; i < _Worlds.Length; i++) {
                if (_Worlds[i].Unlocked) {
                    unlockedWorlds++;
                }
                else {
                    break;
                }
            }

            return unlockedWorlds - 1;
        }
    }

    internal void SetSaveLevelAction(Action<int, int, Dictionary<string, int[]>, bool> saveLevel) {
        this.saveLevelOnline = saveLevel;
    }

    private void Awake() {

        // Wired in Awake so purchase success or failure callbacks exist before Start's coroutine
        // runs CheckPurchase.
        _Purchaser.SetMethodForUnlockingGame(UnlockAllWords, UnlockFailed);
    }

    void Start()
    {
        StartCoroutine(Begin());
    }

    IEnumerator Begin() {

        // Everything below reads world and save data, so it waits until the online loading flag
        // clears.
        yield return new WaitUntil(() => SaveOnlineDataControl.isLoading == false);

        // Needs a scene object named "OnlineControl" carrying FBControl; a login attempt then
        // calls AttemptedToLogin.
        FBControl fBControl = GameObject.Find("OnlineControl").GetComponent<FBControl>();
        fBControl.SetJustLoggedInAttempt(AttemptedToLogin);
        // Must run before LoadMethod and ShowWorldColours, since both index _Worlds.
        FindWorlds();
        _LevelMoodsManager.MStart();
        backButton.MStart(purchaseUnselected, WorldUnselected);

        unlockBtn.onClick.AddListener(ActivatePurchase);

        ((SavingScript)this).LoadMethod();
        CheckMoodBackgroundForDisplay();
        // Uses currentWorldSelected as restored by LoadMethod on the line above, so the order of
        // these calls matters.
        ShowWorldColours(ref _Worlds[currentWorldSelected], true);
        Invoke("LevelProgressStart", 0.4f);
        CountUnlocked();
        _uiGuideProgress.InitAnim(unlockedCount - 1);
        // With zero delay, merged progress is pushed online at once if signed in.
        StartCoroutine(SaveAgain(0));
        // After one second, catches a purchase the Purchaser already reports.
        Invoke("CheckPurchase", 1.0f);
    }

    void AttemptedToLogin() {
        Debug.Log("Added");
        // Registers TestLoadedComplete to run after the next online load; it unregisters itself on
        // entry.
        SaveOnlineDataControl.AddAfterLoad(TestLoadedComplete);
    }

    void TestLoadedComplete(AfterLoadResult result, Dictionary<string, int[]> ranking) {
        Debug.Log("Completed");
        // Removing the handler before checking the result means it runs once per login, whether
        // the load succeeded or not.
        SaveOnlineDataControl.RemoveAfterLoad(TestLoadedComplete);
        if (result == AfterLoadResult.Success) {
            // Online stars are merged first so the worlds and the upload below see the combined
            // values.
            CompareRanking(ranking);
            for (int i = 0; i < _Worlds.Length; i++) {
                _Worlds[i]._LevelStatM_.LoggedInFromGame();
            }
            // false skips DelayedMStart, which already ran at startup, and only rechecks the
            // unlock chain.
            CheckActivation(false);
            if (backButton.Mode == WorldBtnMode.World) {
                for (int j = 0; j < _Worlds.Length; j++) {
                    _Worlds[j].World_LevelOpen(WorldBtnMode.World);
                }
            }
            else {
                SetLevelGraphics(WorldBtnMode.Level);
            }
            ((SavingScript)this).LoadMethod();
            CheckMoodBackgroundForDisplay();
            if (backButton.Mode == WorldBtnMode.World) {
                ShowWorldColours(ref _Worlds[currentWorldSelected]);

            }
            else {
                ShowWorldColours(ref selectedWorld);
            }
            Invoke("LevelProgressStart", 0.4f);
            CountUnlocked();
            _uiGuideProgress.InitAnim(unlockedCount - 1);
            StartCoroutine(SaveAgain(0.2f));
        }
    }

    /// <summary>
    /// For 8 worlds by 8 levels, keeps the per-star maximum of the online and local values and
    /// writes it into collectedStars. For example, local [1,0,0] and online [1,1,0] give [1,1,0].
    /// Both dictionaries need all 64 keys, and each online array can be no longer than its local
    /// one.
    /// </summary>
    void CompareRanking(Dictionary<string, int[]> ranking) {
        for (int w = 0; w < 8; w++) {
            for (int l = 0; l < 8; l++) {
                int[] stars = ranking[starKeyGen(l, w)];
                int[] starsSaved = collectedStars[starKeyGen(l,w)];
                Debug.Log(stars.Length);
                Debug.Log(starsSaved.Length);
                for (int star = 0; star < stars.Length; star++) {
                    if (stars[star] > starsSaved[star]) {
                        starsSaved[star] = stars[star];
                    }
                }
                collectedStars[starKeyGen(l,w)] = starsSaved;
            }
        }
    }



    /// <summary>
    /// A shownArrow of -1 hides every arrow. A col above 0 marks the shown arrow as current progress.
    /// ArrowColours needs at least col + 1 entries.
    /// </summary>
    private void SetArrows(int shownArrow = -1, int col = 0)
    {
        bool currentProgress = false;
        if (col > 0)
        {
            currentProgress = true;
        }
        for (int i = 0; i < Arrows.Length; i++)
        {
            if (shownArrow != i)
            {
                // Arrows that are not shown are still tinted with colour col as they hide.
                Arrows[i].Hide(ArrowColours[col]);
            }
            else
            {
                Arrows[i].Show(ArrowColours[col], currentProgress);
            }
        }
    }

    internal int worldProgress {
        get {
            return unlockedCount - 1;
        }
    }

    /// <summary>
    /// Indexes _Worlds with worldProgress, so at least one world must be unlocked.
    /// </summary>
    internal int levelProgress {
        get {
            return _Worlds[worldProgress].WorldProgress - 1;
        }
    }

    internal Dictionary<string, int[]> CollectedStars {
        get {
            return collectedStars;
        }
    }


    /// <summary>
    /// After the delay, and only if signed in, forces an online load, waits for user data, merges
    /// stars, then uploads progress with the flag set to true.
    /// </summary>
    IEnumerator SaveAgain(float timeToWait) {
        yield return new WaitForSeconds(timeToWait);
        if (SaveOnlineDataControl.signedIN) {
            SaveOnlineDataControl.DoLoad();
            yield return new WaitUntil(() => SaveOnlineDataControl.HasLoadedUserData);
            CompareRanking(SaveOnlineDataControl.StarData);
            saveLevelOnline(worldProgress, levelProgress, collectedStars, true);
        }
    }

    void LevelProgressStart() {
        _LevelMoodsManager.SetWorldLevelProgress(_Worlds[currentWorldSelected].WorldProgress, _Worlds[currentWorldSelected].WorldNum);
    }

    /// <summary>
    /// Counts every unlocked world, not only the leading run. When doAnim is true the guide
    /// animation is set in the finally block, so it still moves if the loop throws.
    /// </summary>
    void CountUnlocked(bool doAnim = false) {
        unlockedCount = 0;
        try {
            for (int i = 0; i < _Worlds.Length; i++) {
                if (_Worlds[i].Unlocked) {
                    unlockedCount++;
                }
            }
        }
        finally {
            if (doAnim) {
                _uiGuideProgress.SetProgressAnim(unlockedCount - 1);
            }
        }


    }

    /// <summary>
    /// Clears the manager's save and each world's save, then reloads "GameScene" so Start runs
    /// again from defaults.
    /// </summary>
    public void ResetGame() {
        ((SavingScript)this).ResetSave();
        for (int i = 0; i < _Worlds.Length; i++)
        {
            ((SavingScript)_Worlds[i]).ResetSave();
        }
        SceneManager.LoadScene("GameScene");
    }

    void CheckMoodBackgroundForDisplay(bool justPurchased = false) {
        if (completedGame) {
            _RUYA._Anim.SetTrigger("eyesOpen");
        }
            // Sized for eight worlds, so _Worlds can hold at most eight entries here.
            bool[] unlockedWorlds = new bool[8];
        for (int i = 0; i < _Worlds.Length; i++) {
            unlockedWorlds[i] = _Worlds[i].Unlocked;
        }
        _LevelMoodsManager.SetPuchasedWorlds(unlockedWorlds, ref justPurchased);
    }

    /// <summary>
    /// Back-button callback for leaving the purchase prompt; returns to world view with
    /// AfterPurchase true, so the HideLevels trigger and ShowWorld are skipped.
    /// </summary>
    private void purchaseUnselected()
    {
        StartCoroutine(Open_World(true));
        _Anim.SetBool("Purchased", true);
        _RUYA._Anim.SetBool("InAppPurchase", false);

    }

    private void ActivatePurchase() {
        backButton.HideButton(WorldBtnMode.World);
        action1();
    }

    internal void SetPurchaseMethod(Action thePurchaser) {
        this.action1 = () =>
        {
            thePurchaser();
        };
    }

    /// <summary>
    /// Only children tagged "World" fill a slot, in child order. Their pos also picks
    /// worldImages[pos], so worldImages needs a sprite for each tagged child. The callbacks handed
    /// over here are how each World reports opens, level picks, completions, game entry and dream
    /// picks.
    /// </summary>
    void FindWorlds() {

        _Worlds = new World[worldParent.childCount];
        int pos = 0;
        foreach (RectTransform item in worldParent) {
            if (item.tag == "World") {
                World newWorld = item.GetComponent<World>();
                _Worlds[pos] = newWorld;
                newWorld.MStart(LevelCompleteAction, OpenWorld, LevelSelected, pos, ref worldNumValues, worldImages[pos], PlayingGameEnter, LevelFinished, DreamSelected, this);
                pos++;
            }
            
        }
        // CheckActivation with its default runs DelayedMStart on each world; SetStars then
        // rebuilds the star dictionary from the worlds' stat managers.
        CheckActivation();
        SetStars();
    }

    void SetStars() {
        // Cleared first so each world's stat manager refills its own keys through the ref.
        collectedStars.Clear();
        for (int i = 0; i < _Worlds.Length; i++) {
            _Worlds[i]._LevelStatM_.SetStars(ref collectedStars);
        }
    }

    /// <summary>
    /// Walks the worlds in order. When world i has all levels complete and world i+1 is not yet
    /// unlocked, it activates world i+1. The last world has no successor and is only started.
    /// </summary>
    void CheckActivation(bool delayedstart = true) {
        int i = 0;
        foreach (World world in _Worlds)
        {
            if (delayedstart)
            {
                _Worlds[i].DelayedMStart();
            }
            if (i < _Worlds.Length - 1)
            {
                if (_Worlds[i]._LevelStatM_.AllLevelsComplete && !_Worlds[i+1]._LevelStatM_.WorldUnlocked) {
                    _Worlds[i+1].ActivateWorld();
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Returns the camera and back button to level view; arrows are recoloured 0.6 s later through
    /// ShowColourOnButton.
    /// </summary>
    private void LevelFinished(bool menu) {
        _CamAnim.SetBool("LevelView", true);
        backButton.ShowButton(WorldBtnMode.Level);
        _Anim.SetTrigger("WorldOpen");
        Invoke("ShowColourOnButton", 0.6f);
    }

    void ShowColourOnButton ()
    {
        SetArrows(selectedWorld._LevelStatM_.LastPlayedLevel, selectedWorld._LevelStatM_.colourNumber);
    }

    private void LevelCompleteAction(World world) {
        StartCoroutine(Level_Complete_Action(world));
    }

    /// <summary>
    /// Reads _savedWorld, which Open_Level sets, so it needs a world to have been opened first.
    /// </summary>
    public IEnumerator SetUIGuideProgAnim() {
        yield return new WaitForSeconds(0.3f);
        Debug.Log("test");
        _uiGuideProgress.SetBetweenLevelsAnim(_savedWorld.WorldProgress, false);
    }

    /// <summary>
    /// Arguments are level then world, but the key puts the world first.
    /// </summary>
    internal static string starKeyGen(int l, int w) {
        return "flower_w" + w.ToString() + "_l" + l.ToString();
    }

    IEnumerator Level_Complete_Action(World world) {
        allowInput = false;
        backButton.Interactable(false);  
        // Star count read before the sequence starts; it is passed to every AfterLevelAcheived
        // call below.
        var numberOfStars = world._LevelStatM_.levels_[selectedLevelNum].numberOfStarsAchieved;
        // Stars are recorded and uploaded only once online user data has loaded.
        if (SaveOnlineDataControl.HasLoadedUserData) {
            int[] stars = world._LevelStatM_.levels_[selectedLevelNum].starValue.ToArray();
            collectedStars[starKeyGen(selectedLevelNum, world.WorldNum)] = stars;
            saveLevelOnline(world.WorldNum, selectedLevelNum, collectedStars, false);
        }
        // WorldProgress 8 means all eight levels are done: worlds 0 to 6 unlock the next world,
        // and the last world runs CompletedGame.
        if (world.WorldProgress >= 8) {
            if (world.WorldNum < 7) {
                var nextWorldNum = world.WorldNum + 1;
                _Worlds[nextWorldNum].ActivateWorld();
                worldJustUnlocked = nextWorldNum;
            }
            else {
                yield return StartCoroutine(CompletedGame());
            }
        }
        // When a dream is due, it waits for Game to finish end processing, then adds 1.5 s padding
        // before and after the dream.
        if (_Dream.GetShouldPlayDream(world.WorldNum, selectedLevelNum, false)) {
            // camera usually isn't finished moving until around now. Better for last levels. Hard to break up.
            yield return new WaitUntil(() => !_Game.EndProcessing);
            yield return new WaitForSeconds(1.5f);
            yield return StartCoroutine(_Dream.Show_Dream(world.WorldNum, selectedLevelNum));
            yield return new WaitForSeconds(1.5f);
        }
        SetLevelGraphics();
        _LevelMoodsManager.SetWorldLevelProgress(world.WorldProgress, world.WorldNum);
        LevelFinished(false);

        // A last level (index 7 or more) plays the completion animations, sets the guide to 8 and
        // then returns to world view through WorldUnselected.
        if (selectedLevelNum >= 7) {

            _Worlds[selectedLevelNum].AfterLevelAcheived(false, numberOfStars);
            _uiGuideProgress.DoFadeAnim();
            yield return new WaitForSeconds(0.4f);
            _uiGuideProgress.SetBetweenLevelsAnim(selectedLevelNum);
            yield return new WaitForSeconds(0.2f);
            _Worlds[selectedLevelNum].JustCompleted();
            yield return new WaitForSeconds(0.5f);
            _Worlds[selectedLevelNum].AfterLevelAcheived(true, numberOfStars);
            _uiGuideProgress.SetBetweenLevelsAnim(8);
            yield return new WaitForSeconds(1);

            WorldUnselected();
        }            
		else if(selectedLevelNum < 7 ) {
            // Next level not yet achieved: it is shown as temporarily unlocked, with the unlock
            // animation played after the completion animation.
            if (!world._LevelStatM_.levels_[selectedLevelNum + 1].levelAcheived) {
                _Worlds[selectedLevelNum].AfterLevelAcheived(false, numberOfStars);
                _Worlds[selectedLevelNum + 1].ActivateTempUnlocked();
                _uiGuideProgress.DoFadeAnim();
                yield return new WaitForSeconds(0.3f);
                _uiGuideProgress.SetBetweenLevelsAnim(selectedLevelNum);
                yield return new WaitForSeconds(0.2f);
                _Worlds[selectedLevelNum].JustCompleted();
                yield return new WaitForSeconds(0.5f);
                _Worlds[selectedLevelNum].AfterLevelAcheived(true, numberOfStars);
                _uiGuideProgress.SetBetweenLevelsAnim(world.WorldProgress);
                yield return new WaitForSeconds(0.2f);
                _Worlds[selectedLevelNum + 1].JustUnlocked();
                yield return new WaitForSeconds(1.55f);
                _Worlds[selectedLevelNum + 1].ActivateTempUnlocked(true);
            }
            else {
                // Next level already achieved, so only the completion animation plays.
                _Worlds[selectedLevelNum].AfterLevelAcheived(false, numberOfStars);
                _uiGuideProgress.DoFadeAnim();
                yield return new WaitForSeconds(0.5f);
                _uiGuideProgress.SetBetweenLevelsAnim(selectedLevelNum);
                yield return new WaitForSeconds(0.2f);
                _Worlds[selectedLevelNum].JustCompleted();
                yield return new WaitForSeconds(0.5f);
                _uiGuideProgress.SetBetweenLevelsAnim(world.WorldProgress);
                _Worlds[selectedLevelNum].AfterLevelAcheived(true, numberOfStars);
            }
            
        }
        

        // Input and the back button are restored only after every branch above has finished.
        backButton.Interactable(true);
        allowInput = true;
        yield return null;
    }

    /// <summary>
    /// Saves completedGame as true first, so later loads trigger the eyes-open animation. It then
    /// plays the end camera and character sequence for 6 s and loads "End-Narrative".
    /// </summary>
    private IEnumerator CompletedGame() {
        completedGame = true;
        ((SavingScript)this).SaveMethod();
        _RUYA._Anim.SetTrigger("GameComplete");
        _CamAnim.SetTrigger("EndSequence");
        yield return new WaitForSeconds(6.0f);
        GameLoad.LoadAScene("End-Narrative", GameLoad.LoadSceneType.end);
    }

    /// <summary>
    /// Reads selectedWorld's stat manager, so selectedWorld must be set before this is called.
    /// </summary>
    void SetLevelGraphics(WorldBtnMode mode = WorldBtnMode.Level) {
        for (int i = 0; i < _Worlds.Length; i++) {
            _Worlds[i].World_LevelOpen(mode, selectedWorld._LevelStatM_);
        }
    }

    /// <summary>
    /// Ignored while input is blocked or the mood manager is changing state. It turns every world
    /// button off; Open_Level turns them back on when it ends.
    /// </summary>
    void OpenWorld(World _world) {
        if (allowInput && !_LevelMoodsManager.worldStateChanging) {
            selectedWorld = _world;

            _GameGui.mode = WorldBtnMode.Level;

            ShowWorldColours(ref _world);

            for (int i = 0; i < _Worlds.Length; i++) {
                _Worlds[i].EnableBtn(false);
            }

            StartCoroutine(Open_Level(_world));
        }
    }

    /// <summary>
    /// Starts the mood manager's world transition and applies the world's snow setting to both
    /// character views.
    /// </summary>
    void ShowWorldColours(ref World _world, bool fromWorldStart = false) {
        StartCoroutine(_LevelMoodsManager.OpenWorld(_world.WorldNum, fromWorldStart, _world.Purchased, _world.Unlocked));
        _RUYA.SetSnow(_world.hasSnow);
        _RUYAInGame.SetSnow(_world.hasSnow);
    }
    /// <summary>
    /// Copies selectedWorld before clearing it, so Open_World can still point the arrow at the
    /// world just left.
    /// </summary>
    void WorldUnselected() {
        backButton.HideButton(WorldBtnMode.World);

        _GameGui.mode = WorldBtnMode.World;

        World sWorld = selectedWorld;
        StartCoroutine(Open_World(false, sWorld));
        _Anim.SetBool("Purchased", true);
        selectedWorld = null;
    }

    /// <summary>
    /// With AfterPurchase true it skips HideLevels and ShowWorld, since it comes from the purchase
    /// prompt. The timing runs: hide arrows, wait timeFromLevelToWorld, wait 0.5 s, show the arrow,
    /// wait 0.2 s, then enable world-mode buttons.
    /// </summary>
    IEnumerator Open_World(bool AfterPurchase = false, World sWorld = null) {
        CountUnlocked(true);

        if (!AfterPurchase)
        {
            _Anim.SetTrigger("HideLevels");

        }
        else
        {
            _GameGui.mode = WorldBtnMode.World;
        }

        for (int i = 0; i < _Worlds.Length; i++) {
            _Worlds[i].EnableBtn(false);
        }
        _CamAnim.SetBool("LevelView", false);
        SetArrows(-1, 0);
        yield return new WaitForSeconds(timeFromLevelToWorld);
        if (!AfterPurchase) {
            for (int i = 0; i < _Worlds.Length; i++) {
                _Worlds[i].ShowWorld();
            }
        }
        yield return new WaitForSeconds(0.5f);

        if(sWorld != null)
        {
            SetArrows(sWorld.WorldNum, 0);
        }

        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < _Worlds.Length; i++) {
            _Worlds[i].EnableBtn(true);
            _Worlds[i].ChangeMode(WorldBtnMode.World);
        }
        _Anim.SetBool("WorldMode", true);
    }

    /// <summary>
    /// The World passed in stands for a level entry; its WorldNum is used as the level index inside
    /// selectedWorld.
    /// </summary>
    void LevelSelected(World _world) {
        if (allowInput) {
            SetArrows(_world.WorldNum, 0);
            _uiGuideProgress.DoFadeAnim(false);

            _GameGui.mode = WorldBtnMode.InGame;

            for (int i = 0; i < _Worlds.Length; i++) {
                _Worlds[i].EnableBtn(false);
            }
            StartCoroutine(Level_Selected(_world));

        }
    }

    IEnumerator Level_Selected(World _world) {
        // For a locked level the transition is skipped, but the buttons are still turned back on
        // below.
        if (selectedWorld.CheckLevelUnlocked(_world.WorldNum))
        {
            backButton.HideButton(WorldBtnMode.InGame);
            yield return new WaitForSeconds(0.2f);
            _Anim.SetTrigger("HideEverything");

            yield return new WaitForSeconds(planetToLevelWaitingTime);


            // A dream may play between hiding the screen and entering the level.
            if (_Dream.GetShouldPlayDream(selectedWorld.WorldNum, _world.WorldNum, true)) {
                yield return StartCoroutine(_Dream.Show_Dream(selectedWorld.WorldNum, _world.WorldNum));
            } 

            yield return new WaitForSeconds(planetToLevelWaitingTime);

            selectedWorld.Level_Selected(_world.WorldNum);
            selectedLevelNum = _world.WorldNum;

            // With default arguments, every arrow is hidden while the level is played.
            SetArrows();
        }

        for (int i = 0; i < _Worlds.Length; i++)
        {
            _Worlds[i].EnableBtn(true);
            _Worlds[i].ChangeMode(WorldBtnMode.Level);
        }

    }

    void DreamSelected(Button button, LevelDream dream) {
        StartCoroutine(Dream_Selected(button, dream));
    }
    /// <summary>
    /// Hides the screen, plays the chosen dream with level index -1, turns the buttons back on in
    /// level mode, and then returns to level view through LevelFinished.
    /// </summary>
    IEnumerator Dream_Selected(Button button, LevelDream dream) {

        _uiGuideProgress.DoFadeAnim(false);

        _GameGui.mode = WorldBtnMode.InGame;

        for (int i = 0; i < _Worlds.Length; i++) {
            _Worlds[i].EnableBtn(false);
        }

        _Anim.SetTrigger("HideEverything");

        backButton.HideButton(WorldBtnMode.InGame);
        yield return new WaitForSeconds(planetToLevelWaitingTime);



        yield return StartCoroutine(_Dream.Show_Dream(selectedWorld.WorldNum, -1, dream));

        yield return new WaitForSeconds(planetToLevelWaitingTime);

        for (int i = 0; i < _Worlds.Length; i++)
        {
            _Worlds[i].EnableBtn(true);
            _Worlds[i].ChangeMode(WorldBtnMode.Level);
        }

        SetLevelGraphics(WorldBtnMode.Level);

        yield return new WaitForSeconds(1);

        backButton.ShowButton(WorldBtnMode.Level);
        for (int i = 0; i < _Worlds.Length; i++) {
            _Worlds[i].ChangeMode(WorldBtnMode.Level);
        }
        LevelFinished(false);

    }

    /// <summary>
    /// Success callback from Purchaser, also reached through CheckPurchase.
    /// </summary>
    void UnlockAllWords() {
        StartCoroutine(UnlockingGame());
    }

    void UnlockFailed() {
        backButton.PurchasedFailed();
    }

    /// <summary>
    /// The purchasedGame guard stops an already restored purchase from running the unlock sequence
    /// again.
    /// </summary>
    void CheckPurchase() {
        if (!purchasedGame && _Purchaser.PurchasedGame)
        {
            UnlockAllWords();
        }

    }

    /// <summary>
    /// Saves the purchased flag before any visuals. Waiting for end of frame around the world
    /// unlocks lets their state settle before the mood background and world view refresh.
    /// </summary>
    IEnumerator UnlockingGame() {
        purchasedGame = true;
        ((SavingScript)this).SaveMethod();

        _GameGui.mode = WorldBtnMode.World;
        

        yield return new WaitForEndOfFrame();
        for (int i = 0; i < _Worlds.Length; i++) {
            _Worlds[i].UnlockLevel();
        }
        yield return new WaitForEndOfFrame();
        _RUYA._Anim.SetBool("InAppPurchase", false);
        _RUYA.PurchasedAnim();
        CheckMoodBackgroundForDisplay(true);
        StartCoroutine(Open_World(true));
        _Anim.SetBool("Purchased", true);
        SoundController.RemoveAllAmbienceHighPass();
    }

    /// <summary>
    /// In debug skip mode, marks the game as purchased, sets the start world to the end of the
    /// leading unlocked run, and writes the saves; LoadMethod then reads those files straight back.
    /// </summary>
    void CheckDebug() {
        if (DebugManager.ShouldSkipToLevel) {
            purchasedGame = true;

            currentWorldSelected = CurrentWorldProgress;
            ((SavingScript)this).SaveMethod();
        }
    }
    
    /// <summary>
    /// Each missing file is written with defaults; the online saved world number can only raise
    /// currentWorldSelected, never lower it.
    /// </summary>
    void SavingScript.LoadMethod() {
        CheckDebug();
        // The existence check uses the bare path, while the load adds the tag and encryption
        // query.
        if (ES2.Exists(GameControl.currentDir + "Worlds/" + "WorldManager" + ".es"))
        {
            purchasedGame = ES2.Load<bool>(GameControl.currentDir + "Worlds/" + "WorldManager.es?tag=" + "purchasedGame&encrypt=true&encryptiontype=obfuscate&password=" + GameControl.password);
            
        } else {
            SetDefaultValues();
        }
        if (ES2.Exists(GameControl.currentDir + "Worlds/" + "currentWorldSelected.es")) {
            currentWorldSelected = ES2.Load<int>(GameControl.currentDir + "Worlds/" + "currentWorldSelected.es");
        }
        else {
            SaveSelectedWorld();
        }
        if (ES2.Exists(GameControl.currentDir + "Worlds/" + "completedGame.es")) {
            completedGame = ES2.Load<bool>(GameControl.currentDir + "Worlds/" + "completedGame.es?encrypt=true&encryptiontype=obfuscate&password=" + GameControl.password);
        }
        else {
            completedGame = false;
            ((SavingScript)this).SaveMethod();
        }

        if (SaveOnlineDataControl.HasLoadedUserData && currentWorldSelected < SaveOnlineDataControl.SavedWorldNumber) {
            currentWorldSelected = SaveOnlineDataControl.SavedWorldNumber;
            SaveSelectedWorld();
        }
    }

    void SetDefaultValues() {
        purchasedGame = false;
        ((SavingScript)this).SaveMethod();
    }

    /// <summary>
    /// Resets the in-memory purchase flag and start world, and deletes their two save files.
    /// </summary>
    void SavingScript.ResetSave() {
        purchasedGame = false;
        currentWorldSelected = 0;
        ES2.Delete(GameControl.currentDir + "Worlds/" + "WorldManager" + ".es");
        ES2.Delete(GameControl.currentDir + "Worlds/currentWorldSelected.es");
    }

    /// <summary>
    /// Writes the purchase flag, the completion flag and the selected world, each to its own file.
    /// </summary>
    void SavingScript.SaveMethod() {
        ES2.Save(purchasedGame, GameControl.currentDir + "Worlds/" + "WorldManager.es?tag=" + "purchasedGame" + "&encrypt=true&encryptiontype=obfuscate&password=" + GameControl.password);

        ES2.Save(completedGame, GameControl.currentDir + "Worlds/" + "completedGame.es?encrypt=true&encryptiontype=obfuscate&password=" + GameControl.password);
        
        SaveSelectedWorld();
    }

    void SaveSelectedWorld() {
        ES2.Save(currentWorldSelected, GameControl.currentDir + "Worlds/" + "currentWorldSelected.es");
    }

    /// <summary>
    /// World callback on entering a level: leaves level camera view, starts the level mood, and
    /// stores the current world.
    /// </summary>
    void PlayingGameEnter() {
        _CamAnim.SetBool("LevelView", false);
        _LevelMoodsManager.LevelBegin();
        SaveSelectedWorld();
    }

    /// <summary>
    /// Three cases: an unpurchased world shows the purchase prompt; an unlocked world runs the
    /// level-view transition; otherwise the GUI stays in world mode. World buttons are turned back
    /// on in every case.
    /// </summary>
    IEnumerator Open_Level(World _world)
    {
        _savedWorld = _world;
        _uiGuideProgress.SetProgressAnim(_world.WorldProgress);

        if (!_world.Purchased) {   
            _Anim.SetTrigger("HideLevels");
            _Anim.SetBool("Purchased", false);
            _CamAnim.SetBool("LevelView", true);
            backButton.ShowButton(WorldBtnMode.World, true);
            _RUYA._Anim.SetBool("InAppPurchase", true);
        }
        else if (_world.Unlocked)
		{
			SetArrows(_world.WorldNum, 0);
            yield return new WaitForSeconds(0.13f);
            currentWorldSelected = _world.WorldNum;
            _Anim.SetTrigger("HideLevels");
            _CamAnim.SetBool("LevelView", true);
            yield return new WaitForSeconds(planetToLevelWaitingTime);
            if (worldJustUnlocked == _world.WorldNum) {
                CheckMoodBackgroundForDisplay(true);
            }
            // selectedWorld was set by OpenWorld before this coroutine started and is the same
            // world as _world.
            SetArrows(selectedWorld._LevelStatM_.LastPlayedLevel, selectedWorld._LevelStatM_.colourNumber);
            _LevelMoodsManager.SetWorldLevelProgress(selectedWorld.WorldProgress, selectedWorld.WorldNum);

            for (int i = 0; i < _Worlds.Length; i++)
            {
                _Worlds[i].ShowLevel();
            }

            SetLevelGraphics();

            yield return new WaitForSeconds(1);

            backButton.ShowButton(WorldBtnMode.Level);
            for (int i = 0; i < _Worlds.Length; i++)
            {
                _Worlds[i].ChangeMode(WorldBtnMode.Level);
            }

            if (_world.Purchased)
            {
                _Anim.SetBool("WorldMode", false);
            }


        }
        else {
            _GameGui.mode = WorldBtnMode.World;
        }
        for (int i = 0; i < _Worlds.Length; i++)
        {
            _Worlds[i].EnableBtn(true);
        }
        

        yield return null;

    }
}
