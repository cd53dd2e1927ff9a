// "GameScene": the map and the levels. The shared objects are made here first, bare; the map part
// (GameSceneMap) and the level part (GameSceneLevel) then add their own objects and set every field of the
// components they own, as the Inspector holds them. Awake/OnEnable run once the whole scene is built.
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class GameScene
{
    /// UI pixels to world units: the screen's 1920 pixels are the camera's 10 units.
    public const float CanvasScale = 10f / 1920f;

    /// <summary>
    /// Read by the level part for its Animator. It is also handed to the heroine's shake and to the
    /// line components.
    /// </summary>
    public Camera Camera;
    public Transform Canvas;
    /// <summary>
    /// The level part puts its cell, seed and particle prefabs under this holder, and XManager
    /// copies the cell and seed prefabs from it.
    /// </summary>
    public Transform Prefabs;

    public Game Game;
    public GameManager GameManager;
    public GameMode GameMode;
    public GameControl GameControl;
    public SoundController SoundController;
    public SoundBehaviours SoundBehaviours;
    public VibrateManager VibrateManager;

    // Owned by the map part (GameSceneMap).
    public WorldManager WorldManager;
    public GameGUI GameGUI;
    public LevelMoodsManager LevelMoodsManager;
    public BinuralBeatsManager BinuralBeatsManager;
    public GameObject MenuBtn;
    public RuyaInWorld RuyaInWorld;
    public DreamParent DreamParent;
    public UIGuideProgress UIGuideProgress;
    public Purchaser Purchaser;
    public FBControl FBControl;
    public SaveOnlineDataControl SaveOnlineDataControl;
    public ErrorMessageInstance ErrorMessage;

    // Owned by the level part (GameSceneLevel).
    public RoundManager RoundManager;
    public RoundManagerChecks RoundManagerChecks;
    public XManager XManager;
    public RuyaInGame RuyaInGame;
    public UITargetShape UITargetShape;
    public Score Score;
    public Goal Goal;
    public FlowerStarManager FlowerStarManager;
    public TutorialHighlight TutorialHighlight;

    /// <summary>
    /// Creates every shared field bare first, then calls the two parts. Any field the parts read
    /// has to be set above those two calls, or they get null.
    /// </summary>
    public void Build()
    {
        // The Animator on the camera is the one the level part gives the heroine's in-level script
        // as its camera animator.
        GameObject cam = Scenes.Obj("Main Camera", null, typeof(Camera), typeof(BlurOptimized), typeof(Animator));
        // The MainCamera tag is what Camera.main looks for. Driver.CellOnScreen maps grid cells to
        // screen points through Camera.main.
        cam.tag = "MainCamera";
        // At z = -10 the camera looks along +z at the UI and world objects placed at z = 0.
        cam.transform.position = new Vector3(0f, 0f, -10f);
        Camera = cam.GetComponent<Camera>();
        GameObject canvas = Scenes.UI("Canvas", null);
        // With this scale a 124-pixel cell step becomes 124 × 10 / 1920 ≈ 0.65 world units.
        canvas.transform.localScale = new Vector3(CanvasScale, CanvasScale, CanvasScale);
        Canvas = canvas.transform;
        Prefabs = Scenes.PrefabHolder("Prefabs");

        // The four game controllers share one object, so each GetComponent below reads from that
        // same object.
        GameObject control = Scenes.Obj("GameControl", null, typeof(GameControl), typeof(GameMode), typeof(Game), typeof(GameManager));
        GameControl = control.GetComponent<GameControl>();
        GameMode = control.GetComponent<GameMode>();
        Game = control.GetComponent<Game>();
        GameManager = control.GetComponent<GameManager>();
        SoundController = Scenes.Add<SoundController>("SoundController", null);
        SoundBehaviours = Scenes.Add<SoundBehaviours>("SoundBehaviours", null);
        VibrateManager = Scenes.Add<VibrateManager>("VibrateManager", null);

        // Driver.Click finds this WorldManager by its type, so the object's name does not matter
        // to it.
        WorldManager = Scenes.Add<WorldManager>("LevelSelectState", null);
        GameGUI = Scenes.AddUI<GameGUI>("GameGUI", Canvas);
        LevelMoodsManager = Scenes.Add<LevelMoodsManager>("LevelMoods", null);
        BinuralBeatsManager = Scenes.Add<BinuralBeatsManager>("BinuralBeats", null);
        MenuBtn = Scenes.Btn("MenuBtn", Canvas).gameObject;
        RuyaInWorld = Scenes.AddUI<RuyaInWorld>("RuyaInWorld", Canvas);
        DreamParent = Scenes.AddUI<DreamParent>("Dreams", Canvas);
        UIGuideProgress = Scenes.AddUI<UIGuideProgress>("GuideProgress", Canvas);
        Purchaser = Scenes.Add<Purchaser>("Purchaser", null);
        // FBControl and SaveOnlineDataControl share one object.
        GameObject online = Scenes.Obj("OnlineControl", null, typeof(SaveOnlineDataControl), typeof(FBControl));
        FBControl = online.GetComponent<FBControl>();
        SaveOnlineDataControl = online.GetComponent<SaveOnlineDataControl>();
        ErrorMessage = Scenes.AddUI<ErrorMessageInstance>("ErrorMessage", Canvas);

        // RoundManager and RoundManagerChecks share one object, which is why the next line reads
        // the checks from RoundManager.
        RoundManager = Scenes.Obj("RoundManager", null, typeof(RoundManager), typeof(RoundManagerChecks)).GetComponent<RoundManager>();
        RoundManagerChecks = RoundManager.GetComponent<RoundManagerChecks>();
        // XManager sits under the Canvas, so its grid is laid out in canvas pixels. Driver finds
        // it by its type.
        XManager = Scenes.AddUI<XManager>("XManager", Canvas);
        RuyaInGame = Scenes.AddUI<RuyaInGame>("RuyaInGame", Canvas);
        UITargetShape = Scenes.AddUI<UITargetShape>("TargetShape", Canvas);
        Score = Scenes.Add<Score>("Score", null);
        Goal = Scenes.AddUI<Goal>("Goal", Canvas);
        FlowerStarManager = Scenes.Add<FlowerStarManager>("FlowerStars", null);
        TutorialHighlight = Scenes.Add<TutorialHighlight>("TutorialHighlight", null);

        // The map part runs first. The level part's score setup reads RuyaInWorld.flowerParent to
        // count the horn flowers, and uses 24 when that holder is null or has no children.
        GameSceneMap.Build(this);
        GameSceneLevel.Build(this);
    }
}
