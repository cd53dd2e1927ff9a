// The level part of "GameScene": everything in a level, wired as the Inspector holds it. The grid's cells and
// seeds are prefabs (under the scene's inactive Prefabs holder) that XManager copies; the heroine, the goal
// statues, the flowers on her horn, the flower stars, the lines and the tutorial guide are scene objects. What the
// engine's animation clips do for the scripts is registered on the Animators: the events that call scripts
// (Animator.AddEvent), the state changes their triggers lead to (AddTransition) and the StateMachineBehaviours on
// those states (AddBehaviour).
//
// Layout: UI objects are in canvas pixels (1920 pixels are the camera's 10 units). The grid's cells are 120 pixels
// with 4 between them, so cell centres lie 124 pixels (0.65 units) apart; the grid sits in the lower part of the
// screen, the heroine above it (she throws the seeds down into the columns), the goal statues along the top.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vectrosity;

/// <summary>
/// Builds the level half of the scene on a GameScene whose shared fields are already made. Each
/// helper creates objects and returns the components the others need. Fields are set either by
/// direct assignment or through Scenes.Set with the field's name as a string.
/// </summary>
public static class GameSceneLevel
{
    /// <summary>
    /// All cell sizes derive from these two constants: the layout's cell size and spacing, the cell
    /// prefab's size and collider, its outline sizes and the rotation slot step.
    /// </summary>
    const float CellSize = 120f;
    const float CellGap = 4f;
    /// <summary>
    /// The number of seed colours. It sizes the critters, halos, goal counters, statues, spirit
    /// materials and every sprite array loaded with Scenes.Sprites.
    /// </summary>
    const int Colours = 4;
    /// <summary>
    /// The number of kinematic seed-throw launchers made under the Launchers root.
    /// </summary>
    const int Launchers = 10;
    /// <summary>
    /// The number of grid-state children on each cell. It indexes the names of
    /// XManager.GridStateNumbers, so that enum needs at least this many members.
    /// </summary>
    const int StateCount = 10;

    /// <summary>
    /// Indexed by colour 0 to Colours - 1. Index c gives the tint of halo c and of spirit seed
    /// colour c, alongside Seed_ sprite c and goal counter c.
    /// </summary>
    static readonly Color[] SeedColours =
    {
        new Color(0.91f, 0.35f, 0.35f),
        new Color(0.35f, 0.62f, 0.95f),
        new Color(0.98f, 0.82f, 0.3f),
        new Color(0.52f, 0.85f, 0.42f)
    };

    /// <summary>
    /// The order of sections matters. The heroine comes first because the counter, grid, round and
    /// score setups read her parts. The goals come before the grid because their statues and flower
    /// spawns feed GridRestructure and Score.
    /// </summary>
    public static void Build(GameScene s)
    {
        Camera cam = s.Camera;
        Animator camAnim = cam.GetComponent<Animator>();
        // One sprite array serves both the seed prefab's critters and the next-colour display, so
        // colour index c shows the same sprite in both.
        Sprite[] seedSprites = Scenes.Sprites("Seed_", Colours);

        // ---------------------------------------------------------------- the heroine
        RuyaParts ruya = BuildRuya(s, camAnim);

        // ---------------------------------------------------------------- counters and target shape
        UISwipeCounter swipeCounter = BuildSwipeCounter(s.Canvas);
        // The heroine's in-level script gets the moves counter's Animator, not the counter
        // component.
        ruya.inGame._SwipeCountAnim = swipeCounter.GetComponent<Animator>();
        BuildTargetShape(s.UITargetShape);
        NextColourUI nextColour = BuildNextColour(s.Canvas, seedSprites);

        // ---------------------------------------------------------------- goals and their statues
        SpiritCollider[] statues;
        FlowerSpawnLogic[] goalFlowers;
        // The statues go to GridRestructure further down, and the goal flower spawns go to
        // BuildScore.
        BuildGoals(s, out statues, out goalFlowers);
        ruya.inGame.goalObj = s.Goal.transform;

        // ---------------------------------------------------------------- the grid, its managers and the prefabs
        XManager xm = s.XManager;
        Transform xmT = xm.transform;
        // Driver reads this GridLevel back through XManager's _GridLevel field to find cells by
        // row and column.
        GridLevel gridLevel = Scenes.Add<GridLevel>("GridLevel", xmT);
        // The grid and the seeds on it sit in one holder, which the grid shake moves.
        Transform gridHolder = Scenes.UI("XGridHolder", xmT).transform;
        GridLayoutGroup gridOne = Scenes.AddUI<GridLayoutGroup>("Grid", gridHolder);
        // The grid is placed 330 pixels below XManager's origin.
        gridOne.transform.localPosition = new Vector3(0f, -330f, 0f);
        gridOne.cellSize = new Vector2(CellSize, CellSize);
        gridOne.spacing = new Vector2(CellGap, CellGap);
        // Six matches xm.numberOfColums below.
        gridOne.constraintCount = 6;
        Transform seedHolder = Scenes.UI("Xholder", gridHolder).transform;
        Transform startingPos = Scenes.UI("StartingPos", xmT).transform;
        // StartingPos is at 1150 pixels, above the goal row at 860 and the heroine at 640.
        // JumpToPos is at 420, below her.
        startingPos.localPosition = new Vector3(0f, 1150f, 0f);
        Transform jumpToPos = Scenes.UI("JumpToPos", xmT).transform;
        jumpToPos.localPosition = new Vector3(0f, 420f, 0f);

        // Both prefabs go under s.Prefabs and are handed to XManager as singleCell and singleX.
        Transform singleCell = BuildCellPrefab(s.Prefabs);
        Transform singleX = BuildSeedPrefab(s.Prefabs, seedSprites);

        GridRestructure restructure = Scenes.Add<GridRestructure>("GridRestructure", xmT);
        ShuffleManager shuffle = Scenes.Add<ShuffleManager>("ShuffleManager", xmT);
        // CellRotation and RotationLine share this object, so BuildRotationLine reads its
        // RotationLine from it.
        GameObject rotationObj = Scenes.Obj("CellRotation", xmT, typeof(CellRotation), typeof(RotationLine));
        CellRotation cellRotation = rotationObj.GetComponent<CellRotation>();
        // ShapeSwipe and ShapeManager share one object and are given references to each other
        // below.
        GameObject shapeObj = Scenes.Obj("ShapeManager", xmT, typeof(ShapeSwipe), typeof(ShapeManager));
        ShapeManager shapeManager = shapeObj.GetComponent<ShapeManager>();
        ShapeSwipe shapeSwipe = shapeObj.GetComponent<ShapeSwipe>();
        // CannonFire and SeedThrowManager share one object. The cannon is given the throw manager
        // further down.
        GameObject cannonObj = Scenes.Obj("Cannon", xmT, typeof(CannonFire), typeof(SeedThrowManager));
        CannonFire cannon = cannonObj.GetComponent<CannonFire>();
        SeedThrowManager throwManager = cannonObj.GetComponent<SeedThrowManager>();
        QuoteManager quotes = BuildQuotes(s.Canvas);
        ShakeEffect gridShake = Scenes.Add<ShakeEffect>("GridShake", xmT);
        // The particle holder is parented to the heroine's figure.
        EndOFLevelPS endPS = BuildEndOfLevelPS(ruya.girl.transform, s.Prefabs);
        // The music child keeps its setting (SetToRemember); the sound-effect child does not.
        PlaySoundChild xmMusic = Sound("LevelMusic", xmT, PlaySoundChild._Type.Music, 1);
        PlaySoundChild xmSfx = Sound("LevelSFX", xmT, PlaySoundChild._Type.SFX, 15);

        // These are the same kind of link as the plain assignments around them, only set by field
        // name.
        Scenes.Set(xm, "_ShapeManager", shapeManager);
        Scenes.Set(xm, "_ShuffleMan", shuffle);
        Scenes.Set(xm, "_RM", s.RoundManager);
        Scenes.Set(xm, "_RMC", s.RoundManagerChecks);
        xm._CellRotation = cellRotation;
        Scenes.Set(xm, "_Game", s.Game);
        xm.singleCell = singleCell;
        xm.singleX = singleX;
        xm.startingPos = startingPos;
        xm.JumpToPos = jumpToPos;
        // A grid of 6 columns by 8 rows, 48 cells in all.
        xm.numberOfColums = 6;
        xm.numberOfRows = 8;
        Scenes.Set(xm, "_CannonFire", cannon);
        Scenes.Set(xm, "_QuoteM", quotes);
        Scenes.Set(xm, "_FlowerStarManager", s.FlowerStarManager);
        xm._GridLevel = gridLevel;
        xm.Xholder = seedHolder;
        xm.XGridHolder = gridHolder;
        xm._GridRestructure = restructure;
        xm._gridShake = gridShake;
        xm.ruyaGirl = ruya.girlTransform;
        xm._musicComponent = xmMusic;
        Scenes.Set(xm, "endOfLevelPS", endPS);
        xm._SoundFX = xmSfx;
        // The block, slide and sliding-column lists start empty but not null.
        xm._blocks = new List<GridCell>();
        xm._slides = new List<GridCell>();
        xm.gridOne = gridOne;
        xm._ColsActiveInSliding = new List<int>();
        Scenes.Set(xm, "_NextUIColour", nextColour);
        // One halo per colour, in the same colour order as SeedColours.
        xm.ruya_Seed_Colour_Halo = ruya.halos;

        restructure._Sound = Sound("Sound", restructure.transform, PlaySoundChild._Type.SFX, 10);
        restructure.xDropTweenType = LeanTweenType.easeOutQuad;
        restructure.xSlideTweenType = LeanTweenType.easeInOutQuart;
        restructure.tweenDuration = 0.35f;
        restructure.slideTweenDuration = 0.3f;
        Scenes.Set(restructure, "_RMC", s.RoundManagerChecks);
        Scenes.Set(restructure, "_Goal", s.Goal);
        Scenes.Set(restructure, "_RuyaInGame", ruya.inGame);
        Scenes.Set(restructure, "_Score", s.Score);
        // One bare material per colour, named SpiritSeed_0 to SpiritSeed_3, with the matching
        // colour from SeedColours.
        restructure.spiritSeedMat = new Material[Colours];
        restructure.spiritSeedCol = new Color[Colours];
        for (int c = 0; c < Colours; c++)
        {
            restructure.spiritSeedMat[c] = new Material { name = "SpiritSeed_" + c };
            restructure.spiritSeedCol[c] = SeedColours[c];
        }
        // Statue c is the SpiritCollider of goal counter c, so these are in colour order.
        restructure.seedStatueColliders = statues;
        // Popped bubbles float up to the moves counter (a bubble gives moves).
        restructure.bubbleTempParent = Scenes.UI("BubbleTarget", swipeCounter.transform).transform;

        shuffle._Sound = Sound("Sound", shuffle.transform, PlaySoundChild._Type.SFX, 11);
        Scenes.Set(shuffle, "_ShapeSwipe", shapeSwipe);
        Scenes.Set(shuffle, "_Rm", s.RoundManager);
        Scenes.Set(shuffle, "_RMC", s.RoundManagerChecks);

        // The rotation speed is 12.
        cellRotation.speed = 12f;
        BuildRotationLine(rotationObj.GetComponent<RotationLine>(), cam);

        Scenes.Set(shapeManager, "XManagerScript", xm);
        Scenes.Set(shapeManager, "_ShapeSwipe", shapeSwipe);
        Scenes.Set(shapeManager, "_Game", s.Game);
        Scenes.Set(shapeManager, "_RMC", s.RoundManagerChecks);
        Scenes.Set(shapeSwipe, "ShapeManagerS", shapeManager);
        Scenes.Set(shapeSwipe, "_Game", s.Game);
        Scenes.Set(shapeSwipe, "XManagerScript", xm);
        Scenes.Set(shapeSwipe, "_Sounds", s.SoundBehaviours);

        Scenes.Set(cannon, "XMScript", xm);
        Scenes.Set(cannon, "_PlayChild", Sound("Sound", cannonObj.transform, PlaySoundChild._Type.SFX, 9));
        Scenes.Set(cannon, "_Sounds", s.SoundBehaviours);
        cannon._RuyaAnim = ruya.anim;
        Scenes.Set(cannon, "_SeedThrowManager", throwManager);
        Scenes.Set(cannon, "_GridRestructure", restructure);
        cannon.strengthOfThrow = 4f;
        cannon.strengthToApply = 0.3f;
        // The Launchers root has no parent, so it sits outside the Canvas at world scale.
        Transform launcherParent = Scenes.Obj("Launchers", null).transform;
        for (int i = 0; i < Launchers; i++)
        {
            GameObject l = Scenes.Obj("SeedThrow_" + i, launcherParent, typeof(Rigidbody), typeof(Launcher));
            l.tag = "SeedThrow";
            // Kinematic, so physics does not move the launchers.
            l.GetComponent<Rigidbody>().isKinematic = true;
        }
        throwManager.launcherParent = launcherParent;

        // Shakes the grid holder (in canvas pixels), not the camera the heroines' shakes move.
        gridShake._Cam = gridHolder;
        // Eight canvas pixels are 8 × 10 / 1920 ≈ 0.04 world units. That is close to the heroine's
        // camera shake of 0.03.
        gridShake.duration = 0.3f;
        gridShake.speed = 12f;
        gridShake.magnitude = 8f;

        // ---------------------------------------------------------------- round, score, stars
        RoundManager rm = s.RoundManager;
        Scenes.Set(rm, "_RMC", s.RoundManagerChecks);
        rm._Game = s.Game;
        Scenes.Set(rm, "_XManScript", xm);
        rm._SM = s.SoundBehaviours;
        // _Ruya[0] is the heroine on the map (her flowers fly off on a win), _Ruya[1] the one in the level.
        rm._Ruya = new RUYA[] { s.RuyaInWorld, ruya.inGame };
        Scenes.Set(rm, "_Score", s.Score);
        Scenes.Set(rm, "_FlowerStarManager", s.FlowerStarManager);
        rm._Goal = s.Goal;
        rm.playSoundChildSFX = Sound("SFX", rm.transform, PlaySoundChild._Type.SFX, 18);
        Scenes.Set(s.RoundManagerChecks, "_RM", rm);
        // The moves counter reaches RoundManagerChecks here and the heroine above.
        s.RoundManagerChecks._SwipeCounter = swipeCounter;

        BuildScore(s, ruya, goalFlowers);
        BuildFlowerStars(s, ruya.inGame);

        // ---------------------------------------------------------------- lines and the tutorial
        XLine line = BuildXLine(cam);
        XLineTut lineTut = BuildXLineTut(s.Canvas, cam);
        TutorialHighlight tut = s.TutorialHighlight;
        Scenes.Set(tut, "_Game", s.Game);
        Scenes.Set(tut, "_LineTut", lineTut);
        // The tutorial steps for levels 0 and 1 come from LevelData.
        Scenes.Set(tut, "levelZeroSteps", LevelData.TutorialSteps(0));
        Scenes.Set(tut, "levelOneSteps", LevelData.TutorialSteps(1));
        // The tutorial line is white at 80% opacity.
        Scenes.Set(tut, "lineColour", new Color(1f, 1f, 1f, 0.8f));
        Scenes.Set(tut, "seedLandTime", 1.5f);
        Scenes.Set(tut, "startDelay", 0.5f);
        Scenes.Set(tut, "endDelay", 0.5f);

        // ---------------------------------------------------------------- the win panel
        BuildWinPanel(s);

        // ---------------------------------------------------------------- Game, GameManager, SoundBehaviours
        Game game = s.Game;
        Scenes.Set(game, "_GameManager", s.GameManager);
        game.playSoundChild = Sound("GameSFX", game.transform, PlaySoundChild._Type.SFX, 13);
        game.playMusicChild = Sound("GameMusic", game.transform, PlaySoundChild._Type.Music, 10);
        game._LevelMoodsManager = s.LevelMoodsManager;
        Scenes.Set(game, "_RM", rm);
        Scenes.Set(game, "_WM", s.WorldManager);
        game._TutHL = tut;
        Scenes.Set(game, "_ShapeManScript", shapeManager);
        Scenes.Set(game, "_ShapeSwipe", shapeSwipe);
        Scenes.Set(game, "_XManScript", xm);
        Scenes.Set(game, "_Score", s.Score);
        Scenes.Set(game, "_Sound", s.SoundBehaviours);
        game._XLine = line;
        Scenes.Set(game, "_gameGUI", s.GameGUI);
        Scenes.Set(game, "_CFire", cannon);
        // The start state is a normal gameplay mode, previous mode NEWROUNDPROCESS, no power-up in
        // use, the round not ready, and time scale 1.
        game.usingPowerUp = false;
        game.previousMode = Game.NEWROUNDPROCESS;
        game.gameplayMode = Game.NORMAL;
        game.RoundReady = false;
        game.MenuBtn = s.MenuBtn;
        Scenes.Set(game, "_BinSoundManager", s.BinuralBeatsManager);
        game.currenttimeScale = 1f;
        game.mainCam = cam;

        GameManager gm = s.GameManager;
        // The scene opens on the map; Begin sets it in game when a level starts.
        gm.MENUSTATE = GameManager.INMENU;
        gm.bgDull = Scenes.UI("BackgroundDull", s.Canvas, typeof(Image));
        // The dull background starts hidden.
        gm.bgDull.SetActive(false);
        gm._Sound = s.SoundBehaviours;

        // Sound-effect clip ids in SoundController's list.
        SoundBehaviours sb = s.SoundBehaviours;
        Scenes.Set(sb, "popClipIds", new[] { 30, 31, 32, 33, 34 });
        Scenes.Set(sb, "splatClipIds", new[] { 35, 36, 37 });
        Scenes.Set(sb, "oneSplatClipIds", new[] { 38, 39, 40 });
        Scenes.Set(sb, "tapClipId", 42);
        Scenes.Set(sb, "voiceClipIds", new[] { 43, 44, 45 });
    }

    // ==================================================================== helpers

    static GameObject Place(GameObject go, float x, float y, float w = 0f, float h = 0f)
    {
        // The position keeps z = 0, the plane the camera looks at from z = -10.
        go.transform.localPosition = new Vector3(x, y, 0f);
        // The size is set only when a positive width is given on a RectTransform. Place(go, x, y)
        // therefore keeps the object's current size, and h is ignored when w is 0.
        if (w > 0f && go.transform is RectTransform rt)
        {
            rt.sizeDelta = new Vector2(w, h);
        }
        return go;
    }

    static PlaySoundChild Sound(string name, Transform parent, PlaySoundChild._Type type, int clipId)
    {
        PlaySoundChild p = Scenes.Add<PlaySoundChild>(name, parent);
        // Trigger None, and reusable since SingleUse is false. SetToRemember is true only for
        // Music, so every sound-effect child leaves it false.
        p.Trigger = PlaySoundChild._Trigger.None;
        p.SoundType = type;
        p.ClipID = clipId;
        p.SingleUse = false;
        p.SetToRemember = type == PlaySoundChild._Type.Music;
        return p;
    }

    static ParticleSystem Particles(string name, Transform parent)
    {
        // A ParticleSystem with its renderer on one new object.
        return Scenes.Obj(name, parent, typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
    }

    static Image Img(string name, Transform parent, float x, float y, float w, float h)
    {
        // An Image child placed and sized through Place, so a zero width would leave its size
        // unset.
        GameObject go = Scenes.UI(name, parent, typeof(Image));
        Place(go, x, y, w, h);
        return go.GetComponent<Image>();
    }

    /// Triggers that only change the state, as the controller's transitions do: each goes to the state of its name.
    static void States(Animator anim, int layer, params string[] triggers)
    {
        // A trigger named "Pop" becomes a transition to a state named "Pop" on the given layer.
        foreach (string t in triggers)
        {
            anim.AddTransition(t, t, layer);
        }
    }

    // ==================================================================== the grid cell prefab

    /// One grid cell (tagged "XB" as Game's touch code wants): XBackground with a child a grid state (index =
    /// XManager.GridStateNumbers), a collider the cell's size, its Animator, the rotation centre with its four spin
    /// slots (above, right, below, left, one cell away), the boost image, the outlines and its sounds.
    static Transform BuildCellPrefab(Transform prefabs)
    {
        GameObject cell = Scenes.UI("Cell", prefabs, typeof(Image), typeof(BoxCollider2D), typeof(Animator), typeof(XBackground));
        // Besides the XB tag, the BoxCollider2D below matches the 120-pixel cell.
        cell.tag = "XB";
        Place(cell, 0f, 0f, CellSize, CellSize);
        cell.GetComponent<BoxCollider2D>().size = new Vector2(CellSize, CellSize);
        XBackground xb = cell.GetComponent<XBackground>();
        Animator anim = cell.GetComponent<Animator>();

        // The names are read from the enum, so child i is named after member i, for example State_
        // followed by member 0's name.
        string[] stateNames = Enum.GetNames(typeof(XManager.GridStateNumbers));
        xb.gridStates = new GridState[StateCount];
        for (int i = 0; i < StateCount; i++)
        {
            GameObject st = Scenes.UI("State_" + stateNames[i], cell.transform, typeof(Image), typeof(GridState));
            Place(st, 0f, 0f, CellSize, CellSize);
            GridState gs = st.GetComponent<GridState>();
            gs._sprite = st.GetComponent<Image>();
            gs._sprite.sprite = new Sprite { name = "Cell_" + stateNames[i] };
            // Only state 0 is active, so a new cell shows the first grid state.
            st.SetActive(i == 0);
            xb.gridStates[i] = gs;
        }

        GameObject rotator = Scenes.UI("Rotator", cell.transform, typeof(CellRotationLogic), typeof(Animator));
        CellRotationLogic rl = rotator.GetComponent<CellRotationLogic>();
        rl._Anim = rotator.GetComponent<Animator>();
        States(rl._Anim, 0, "unavailable");
        // The step is 120 + 4 = 124. The slots are (0, 124), (124, 0), (0, -124) and (-124, 0), in
        // the order above, right, below, left, as spinParents[0] to [3].
        float step = CellSize + CellGap;
        Vector2[] slots = { new Vector2(0f, step), new Vector2(step, 0f), new Vector2(0f, -step), new Vector2(-step, 0f) };
        rl.spinParents = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            rl.spinParents[i] = Place(Scenes.UI("Spin_" + i, rotator.transform), slots[i].x, slots[i].y).transform;
        }
        xb._RotateLogic = rl;

        xb.boostImage = Img("Boost", cell.transform, 0f, 0f, CellSize, CellSize);
        // The outlines are 128 pixels, 4 past the cell on each side. Neighbouring centres are 124
        // apart, so adjacent outlines overlap by 4 pixels.
        xb.cellOutline = Img("Outline", cell.transform, 0f, 0f, CellSize + 8f, CellSize + 8f).gameObject;
        xb.cellWhiteOutline = (RectTransform)Img("WhiteOutline", cell.transform, 0f, 0f, CellSize + 8f, CellSize + 8f).transform;
        xb._ObjectSounds = Sound("Sounds", cell.transform, PlaySoundChild._Type.SFX, 2);
        xb.XBCollider = cell.GetComponent<BoxCollider2D>();
        xb.animator = anim;
        // A new cell starts with no hide mode.
        xb.cellHideMode = XBackground.CellHideMode.none;

        // The clip that hides a cell nothing can reach ends by setting the cell empty.
        anim.AddEvent("HideNoInteraction", "SetNoInteractionState", 0.5f);
        States(anim, 0, "Intro", "Outro", "HideNoInteraction", "Clicked", "HasBubble", "icepop", "slide", "Pop");
        return cell.transform;
    }

    // ==================================================================== the seed prefab

    /// One seed (a critter a colour): X with its snap, the seed parts the scripts move and scale, the critters,
    /// the flower star's place, the bubble and the spirit particles that fly to the goal statue.
    static Transform BuildSeedPrefab(Transform prefabs, Sprite[] seedSprites)
    {
        // XSnapPosition and X share the seed's root. The Animator and CanvasGroup there are handed
        // to X.
        GameObject xo = Scenes.UI("X", prefabs, typeof(XSnapPosition), typeof(X), typeof(Animator), typeof(CanvasGroup));
        Place(xo, 0f, 0f, CellSize, CellSize);
        X x = xo.GetComponent<X>();
        XSnapPosition snap = xo.GetComponent<XSnapPosition>();
        snap._TweenType = LeanTweenType.easeOutCirc;
        // The snap eases out over 0.15 seconds.
        snap._Time = 0.15f;
        Animator anim = xo.GetComponent<Animator>();
        Scenes.Set(x, "SnapScript", snap);
        Scenes.Set(x, "_animator", anim);
        x.cg = xo.GetComponent<CanvasGroup>();

        GameObject seedParent = Scenes.UI("SeedParent", xo.transform);
        GameObject seed = Scenes.UI("Seed", seedParent.transform, typeof(CanvasGroup));
        x.seedParentTransform = seedParent.transform;
        x.seedTransform = seed.transform;
        Scenes.Set(x, "seedCanvas", seed.GetComponent<CanvasGroup>());
        // One critter image per colour, each 100 pixels and using Seed_ sprite c, all under the
        // Seed object.
        var critters = new GameObject[Colours];
        for (int c = 0; c < Colours; c++)
        {
            Image img = Img("Critter_" + c, seed.transform, 0f, 0f, 100f, 100f);
            img.sprite = seedSprites[c];
            critters[c] = img.gameObject;
        }
        Scenes.Set(x, "critters", critters);
        // The flower star's place is offset 30 pixels right and 40 up from the seed's centre.
        x.flowerPlacement = Place(Scenes.UI("FlowerPlacement", seedParent.transform), 30f, 40f).transform;

        GameObject bubble = Scenes.UI("Bubble", xo.transform, typeof(Image), typeof(Animator), typeof(BubbleLogic));
        // The bubble is 130 pixels, 10 larger than the cell.
        Place(bubble, 0f, 0f, 130f, 130f);
        BubbleLogic bl = bubble.GetComponent<BubbleLogic>();
        bl._Anim = bubble.GetComponent<Animator>();
        bl._bubblePS = Particles("BubblePS", bubble.transform);
        States(bl._Anim, 0, "floatingToTarget", "pop");
        Scenes.Set(x, "_bubbleLogic", bl);

        GameObject xp = Scenes.Obj("XParticles", xo.transform, typeof(XParticles));
        XParticles particles = xp.GetComponent<XParticles>();
        particles.system = Particles("Spirit", xp.transform);
        particles.IceParticles = Particles("Ice", xp.transform);
        // The spirit particles move at speed 6.
        particles.speed = 6f;
        x._xParticles = particles;

        // The critter's controller: its triggers lead to states (Pop plays on layer 1, whose length the removal waits).
        States(anim, 0, "Intro", "SpawningIn", "Dropping", "Outro", "PopBubble", "Incorrect", "ShowHint");
        States(anim, 1, "Pop");
        return xo.transform;
    }

    // ==================================================================== the heroine

    sealed class RuyaParts
    {
        internal RuyaInGame inGame;
        internal GameObject girl;
        internal Animator anim;
        internal RuyaGirlTransform girlTransform;
        internal Image[] halos;
        internal Transform hornFlowers;
        internal Transform flowerFalls;
    }

    /// The heroine in the level: RuyaInGame on its object, her figure (Animator, RuyaGirlTransform, the parts she is
    /// tapped on), her snow, the seed-colour halos and the holders of the flowers on her horn.
    static RuyaParts BuildRuya(GameScene s, Animator camAnim)
    {
        var r = new RuyaParts();
        r.inGame = s.RuyaInGame;
        // Her holder is 400 pixels square, 640 pixels above the Canvas centre.
        Place(r.inGame.gameObject, 0f, 640f, 400f, 400f);

        GameObject girl = Scenes.UI("Ruya", r.inGame.transform, typeof(Image), typeof(Animator), typeof(RuyaGirlTransform), typeof(EventTrigger));
        Place(girl, 0f, 0f, 300f, 360f);
        r.girl = girl;
        r.anim = girl.GetComponent<Animator>();
        r.girlTransform = girl.GetComponent<RuyaGirlTransform>();
        GameObject head = Scenes.UI("Head", girl.transform, typeof(Image), typeof(EventTrigger));
        Place(head, 0f, 120f, 160f, 140f);
        GameObject snow = Scenes.UI("Snow", r.inGame.transform, typeof(Animator));
        // PerlinShake moves the scene camera, so its magnitude of 0.03 is in world units, not
        // canvas pixels.
        PerlinShake shake = r.inGame.gameObject.AddComponent<PerlinShake>();
        shake._Cam = s.Camera;
        shake.duration = 0.3f;
        shake.speed = 10f;
        shake.magnitude = 0.03f;

        Scenes.Set(r.inGame, "_SnowAnim", snow.GetComponent<Animator>());
        r.inGame._Anim = r.anim;
        r.inGame._Shake = shake;
        // Two EventTriggers, her body's and her head's, so either can be tapped.
        Scenes.Set(r.inGame, "trigger", new[] { girl.GetComponent<EventTrigger>(), head.GetComponent<EventTrigger>() });
        r.inGame._CamAnim = camAnim;

        r.halos = new Image[Colours];
        for (int c = 0; c < Colours; c++)
        {
            // The halos sit 120 pixels below her centre, each tinted with its seed colour.
            r.halos[c] = Img("Halo_" + c, girl.transform, 0f, -120f, 140f, 140f);
            r.halos[c].color = SeedColours[c];
        }
        // Both holders sit 150 pixels up. The horn flowers hang on the figure, while the falling
        // flowers hang on the level holder beside it.
        r.hornFlowers = Place(Scenes.UI("HornFlowers", girl.transform), 0f, 150f).transform;
        r.flowerFalls = Place(Scenes.UI("FlowerFalls", r.inGame.transform), 0f, 150f).transform;

        Animator a = r.anim;
        // Her intro clip scales her into the level: XManager waits for its end before the cells come in.
        a.AddEvent("Ruya_Intro", "ScaleStart", 0f);
        a.AddEvent("Ruya_Intro", "ScaleComplete", 1f);
        // Layer 0: the intro ends in the idle state, where she yawns now and then; the endings and the tutorial parts.
        a.AddTransition("Ruya_Intro", "Idle");
        a.AddTransition("Yawn", "Idle");
        a.AddTransition("tutExit", "Idle");
        // YawnTimer runs while she is in the Idle state.
        a.AddBehaviour(new YawnTimer(), "Idle");
        a.AddTransition("TutorialTrigger", "Idle");
        a.AddTransition("ExitWon", "ExitWon");
        a.AddTransition("ExitLost", "ExitLost");
        a.AddTransition("ExitToMenu", "ExitToMenu");
        // Layer 1: tapping her (a tap variant other than the last), throwing, the shuffle, a collected star.
        a.AddTransition("Tapped", "Tapped", 1);
        // RuyaTapLogic runs on layer 1's Tapped state.
        a.AddBehaviour(new RuyaTapLogic(), "Tapped");
        States(a, 1, "Throw", "headMove", "shuffle", "addStar");
        States(snow.GetComponent<Animator>(), 0, "ShowSnow");
        return r;
    }

    // ==================================================================== counters

    static UISwipeCounter BuildSwipeCounter(Transform canvas)
    {
        GameObject go = Scenes.UI("SwipeCounter", canvas, typeof(Image), typeof(Animator), typeof(UISwipeCounter));
        // The moves counter is at the top right (380, 560). The target shape mirrors it at (-380,
        // 560).
        Place(go, 380f, 560f, 180f, 140f);
        UISwipeCounter counter = go.GetComponent<UISwipeCounter>();
        Scenes.Set(counter, "_CounterText", Scenes.Txt("Count", go.transform));
        Scenes.Set(counter, "_Anim", go.GetComponent<Animator>());
        // The counter's low-moves threshold is 3.
        Scenes.Set(counter, "lowMoves", 3);
        States(go.GetComponent<Animator>(), 0, "Reset", "Add", "Remove", "Shuffle");
        return counter;
    }

    static void BuildTargetShape(UITargetShape target)
    {
        GameObject go = target.gameObject;
        Place(go, -380f, 560f, 200f, 200f);
        Animator anim = go.AddComponent<Animator>();
        Image shape = Img("ShapeImage", go.transform, 0f, 20f, 160f, 160f);
        // The shape image starts hidden.
        shape.gameObject.SetActive(false);
        Text name = Scenes.Txt("ShapeName", go.transform);
        Place(name.gameObject, 0f, -90f, 200f, 40f);
        Scenes.Set(target, "_Anim", anim);
        Scenes.Set(target, "_ShapeImage", shape);
        Scenes.Set(target, "_ShapeName", name);
        // One shape sprite per entry in ShapeManager._ShapeNames.
        Scenes.Set(target, "shapeSprites", Scenes.Sprites("Shape_", ShapeManager._ShapeNames.Length));
        Scenes.Set(target, "changeTime", 0.3f);
        States(anim, 0, "Intro", "Next", "Wrong");
    }

    static NextColourUI BuildNextColour(Transform canvas, Sprite[] seedSprites)
    {
        GameObject go = Scenes.UI("NextColour", canvas, typeof(Animator), typeof(NextColourUI));
        // Placed at (220, 420), below and left of the moves counter.
        Place(go, 220f, 420f, 90f, 90f);
        NextColourUI next = go.GetComponent<NextColourUI>();
        Scenes.Set(next, "_Anim", go.GetComponent<Animator>());
        Scenes.Set(next, "_ColourImage", Img("Colour", go.transform, 0f, 0f, 80f, 80f));
        Scenes.Set(next, "colourSprites", seedSprites);
        States(go.GetComponent<Animator>(), 0, "change");
        return next;
    }

    // ==================================================================== goals

    /// Goal with one GoalCounter a colour (its number, controller, ice particles, statue flowers, sound and the
    /// EventTrigger its Start adds to), each with the colour's statue: the SpiritCollider the spirits fly into.
    static void BuildGoals(GameScene s, out SpiritCollider[] statues, out FlowerSpawnLogic[] flowerSpawns)
    {
        Goal goal = s.Goal;
        // The goal row is 1000 pixels wide, 860 above the centre.
        Place(goal.gameObject, 0f, 860f, 1000f, 160f);
        var counters = new GoalCounter[Colours];
        statues = new SpiritCollider[Colours];
        flowerSpawns = new FlowerSpawnLogic[Colours];
        for (int c = 0; c < Colours; c++)
        {
            GameObject g = Scenes.UI("Goal_" + c, goal.transform, typeof(Image), typeof(Animator), typeof(EventTrigger), typeof(GoalCounter));
            // For c = 0 to 3 the x values are -390, -130, 130 and 390, so the row is symmetric.
            // Each counter is 200 wide, which leaves 60 pixels between them.
            Place(g, -390f + 260f * c, 0f, 200f, 150f);
            GoalCounter counter = g.GetComponent<GoalCounter>();
            counter._AnimNew = g.GetComponent<Animator>();
            counter.goalText = Scenes.Txt("GoalText", g.transform);
            Place(counter.goalText.gameObject, 60f, -40f, 80f, 50f);
            counter.colorComplete = false;
            Scenes.Set(counter, "_icePS", Particles("IcePS", g.transform));
            FlowerSpawnLogic spawn = Scenes.Add<FlowerSpawnLogic>("FlowerSpawn", g.transform);
            Scenes.Set(spawn, "_StatueFlowerPS", Particles("StatueFlowerPS", spawn.transform));
            Scenes.Set(counter, "_FlowerSpawnL", spawn);
            Scenes.Set(counter, "_soundChild", Sound("CompleteSound", g.transform, PlaySoundChild._Type.SFX, 20));
            counters[c] = counter;
            flowerSpawns[c] = spawn;

            GameObject statue = Scenes.UI("Statue", g.transform, typeof(Image), typeof(BoxCollider2D), typeof(SpiritCollider));
            Place(statue, 0f, 0f, 120f, 120f);
            // The collider matches the 120-pixel statue image.
            statue.GetComponent<BoxCollider2D>().size = new Vector2(120f, 120f);
            SpiritCollider sc = statue.GetComponent<SpiritCollider>();
            sc._collider2d = statue.GetComponent<BoxCollider2D>();
            // Each statue is linked back to its own counter.
            sc._Goal = counter;
            statues[c] = sc;

            // The statue's controller: its intro waits a random moment (mushroomIntro) before it shows.
            Animator a = counter._AnimNew;
            a.AddTransition("intro", "Intro");
            a.AddBehaviour(new mushroomIntro(), "Intro");
            a.AddTransition("shroom-intro", "Shown");
            States(a, 0, "complete", "exit");
        }
        // The counters go in colour order, the same order as statues and flowerSpawns.
        goal._Goals = counters;
        Scenes.Set(goal, "_Xman", s.XManager);
        Scenes.Set(goal, "rm", s.RoundManager);
    }

    // ==================================================================== score and the horn flowers

    static void BuildScore(GameScene s, RuyaParts ruya, FlowerSpawnLogic[] goalFlowers)
    {
        Score score = s.Score;
        Scenes.Set(score, "_Game", s.Game);
        Scenes.Set(score, "_RMC", s.RoundManagerChecks);
        Scenes.Set(score, "_sound", s.SoundBehaviours);
        GameObject pop = Scenes.Obj("ParticlePop", s.Prefabs, typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(ParticleScript));
        score.particlesPop = pop;
        score.colorSprites = Scenes.Sprites("Blossom_", Colours);
        GameObject holders = Scenes.UI("ScoreHolders", s.Canvas, typeof(PointUI));
        score.ScoreHolders = holders.transform;
        score._Goal = s.Goal;
        score._Sound = Sound("Sound", score.transform, PlaySoundChild._Type.SFX, 19);
        Scenes.Set(score, "_GoalFlowerSpawn", goalFlowers);
        score.particleParent = Scenes.UI("ScoreParticles", s.Canvas).transform;

        // The horn flowers pair one to one with the map heroine's flowers (Ruya_Points pairs the n-th of each).
        int flowers = 24;
        Transform menuFlowers = s.RuyaInWorld != null ? s.RuyaInWorld.flowerParent : null;
        if (menuFlowers != null && menuFlowers.childCount > 0)
        {
            flowers = menuFlowers.childCount;
        }
        for (int i = 0; i < flowers; i++)
        {
            // The angle runs from 0 up to just under π. With 24 flowers the step is 7.5°: flower 0
            // sits at (110, 0) and flower 12 at (0, 60), on a half ellipse above her.
            float angle = (i / (float)flowers) * Mathf.PI;
            GameObject f = Scenes.UI("HornFlower_" + i, ruya.hornFlowers, typeof(Animator), typeof(RuyaFlower));
            f.tag = "HornFlower";
            Place(f, Mathf.Cos(angle) * 110f, Mathf.Sin(angle) * 60f, 40f, 40f);
            RuyaFlower rf = f.GetComponent<RuyaFlower>();
            GameObject body = Scenes.UI("Flower", f.transform);
            Scenes.Set(rf, "_Anim", f.GetComponent<Animator>());
            Scenes.Set(rf, "_ObjectSounds", Sound("Sound", f.transform, PlaySoundChild._Type.SFX, 3));
            rf.flowerTransform = body.transform;
            Scenes.Set(rf, "FlowerTypeSpriteImage", Img("Blossom", body.transform, 0f, 0f, 40f, 40f));
            // The blossom shows after a random moment (ShowFlower), falls off the horn, or goes back to the bud.
            Animator a = f.GetComponent<Animator>();
            a.AddTransition("Activate", "Activate");
            a.AddBehaviour(new ShowFlower(), "Activate");
            States(a, 0, "NowShow", "Fall", "Default");

            // Each horn flower has a falling flower with the same index, which falls with gravity
            // 3 and drifts at most 0.4.
            GameObject fall = Scenes.UI("FlowerFall_" + i, ruya.flowerFalls, typeof(FlowerRigidBody));
            fall.tag = "FlowerFall";
            Scenes.Set(fall.GetComponent<FlowerRigidBody>(), "gravity", 3f);
            Scenes.Set(fall.GetComponent<FlowerRigidBody>(), "maxDrift", 0.4f);
        }

        Ruya_Points points = Scenes.AddUI<Ruya_Points>("RuyaPoints", ruya.inGame.transform);
        // Ruya_Points gets both holders and the map heroine, and Score reaches it through
        // _RuyaPoints.
        points._FlowerHolder = ruya.hornFlowers;
        points._FlowerFallHolder = ruya.flowerFalls;
        Scenes.Set(points, "_RuyaMenu", s.RuyaInWorld);
        score._RuyaPoints = points;
    }

    static void BuildFlowerStars(GameScene s, RuyaInGame ruya)
    {
        Transform holder = Scenes.UI("FlowerStarHolder", s.Canvas).transform;
        // Three stars, each with one sprite per colour.
        var stars = new FlowerStar[3];
        for (int i = 0; i < stars.Length; i++)
        {
            GameObject go = Scenes.UI("FlowerStar_" + i, holder, typeof(Animator), typeof(FlowerStar));
            Place(go, 0f, 0f, 50f, 50f);
            FlowerStar star = go.GetComponent<FlowerStar>();
            Scenes.Set(star, "_Anim", go.GetComponent<Animator>());
            Scenes.Set(star, "_StarImage", Img("Star", go.transform, 0f, 0f, 50f, 50f));
            Scenes.Set(star, "colourSprites", Scenes.Sprites("Star_", Colours));
            Scenes.Set(star, "hideTime", 1f);
            States(go.GetComponent<Animator>(), 0, "Appear", "Collected", "Finished");
            stars[i] = star;
        }
        Scenes.Set(s.FlowerStarManager, "_Stars", stars);
        Scenes.Set(s.FlowerStarManager, "_Ruya", ruya);
    }

    // ==================================================================== other level parts

    static QuoteManager BuildQuotes(Transform canvas)
    {
        GameObject go = Scenes.UI("Quotes", canvas, typeof(Animator), typeof(QuoteManager));
        QuoteManager q = go.GetComponent<QuoteManager>();
        q.beforeQuotePause = 0.5f;
        q.waitingTime = 3f;
        // Empty arrays, not null, for the quotes and the canvas groups.
        q._Quotes = new QuoteManager.Quotes[0];
        q._Anim = go.GetComponent<Animator>();
        q.quoteTxt = Scenes.Txt("Quote", go.transform);
        q.debugShowQuotes = false;
        q.hideCanvasGroups = new CanvasGroup[0];
        q.HideCanvasTime = 0.5f;
        return q;
    }

    /// The reward round's particles fly from the heroine to the cells.
    static EndOFLevelPS BuildEndOfLevelPS(Transform girl, Transform prefabs)
    {
        GameObject go = Scenes.UI("EndOfLevelPS", girl, typeof(EndOFLevelPS));
        EndOFLevelPS ps = go.GetComponent<EndOFLevelPS>();
        // The reward particle prefab sits under the Prefabs holder like the cell and seed prefabs.
        Scenes.Set(ps, "particlePrefab", Scenes.Obj("RewardParticle", prefabs, typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
        Scenes.Set(ps, "_Sound", Sound("Sound", go.transform, PlaySoundChild._Type.SFX, 56));
        // Clip id 56 is used both for the Sound child and as firstClipId.
        Scenes.Set(ps, "firstClipId", 56);
        Scenes.Set(ps, "flightTime", 0.6f);
        return ps;
    }

    static void BuildRotationLine(RotationLine lines, Camera cam)
    {
        // Four LineRenderers, each starting inactive.
        lines._Line = new LineRenderer[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject l = Scenes.Obj("RotationLine_" + i, lines.transform, typeof(LineRenderer));
            l.SetActive(false);
            lines._Line[i] = l.GetComponent<LineRenderer>();
        }
        lines.fingerPs = Particles("FingerPS", lines.transform);
        Scenes.Set(lines, "_Cam", cam);
    }

    /// The swipe's line: a VectorLine with more points than any swipe has cells, its LineRenderer to the finger and
    /// the arrows along the trace.
    static XLine BuildXLine(Camera cam)
    {
        GameObject go = Scenes.Obj("XLine", null, typeof(VectorObject2D), typeof(XLine));
        XLine line = go.GetComponent<XLine>();
        // A VectorLine 30 wide with 12 points, all starting at zero.
        Scenes.Set(go.GetComponent<VectorObject2D>(), "line", new VectorLine("Line", new List<Vector2>(new Vector2[12]), 30f));
        line.OBJ = go.GetComponent<VectorObject2D>();
        Scenes.Set(line, "_Cam", cam);
        GameObject lr = Scenes.Obj("LineRenderer", go.transform, typeof(LineRenderer));
        lr.SetActive(false);
        line._Line = lr.GetComponent<LineRenderer>();
        // Six arrow Animators, each on a SpriteRenderer object under the line.
        line.lineAnims = new Animator[6];
        for (int i = 0; i < line.lineAnims.Length; i++)
        {
            line.lineAnims[i] = Scenes.Obj("LineArrow_" + i, go.transform, typeof(SpriteRenderer), typeof(Animator)).GetComponent<Animator>();
        }
        line.fingerPs = Particles("FingerPS", go.transform);
        return line;
    }

    /// The tutorial's guide: its line, the hand (UITutorial) and the holder of its lines.
    static XLineTut BuildXLineTut(Transform canvas, Camera cam)
    {
        GameObject go = Scenes.Obj("XLineTut", null, typeof(VectorObject2D), typeof(XLineTut));
        XLineTut line = go.GetComponent<XLineTut>();
        Scenes.Set(go.GetComponent<VectorObject2D>(), "line", new VectorLine("TutorialLine", new List<Vector2>(new Vector2[12]), 30f));
        line.OBJ = go.GetComponent<VectorObject2D>();
        Scenes.Set(line, "_Cam", cam);
        line.cam = cam;
        // The tutorial line starts able to draw its next line.
        line.canNextLine = true;
        line._tutorialLines = Scenes.Add<TutorialLines>("TutorialLines", go.transform);
        GameObject ui = Scenes.UI("UITutorial", canvas, typeof(UITutorial));
        UITutorial uiTut = ui.GetComponent<UITutorial>();
        Image hand = Img("Hand", ui.transform, 0f, 0f, 120f, 120f);
        // The guide's hand starts hidden.
        hand.gameObject.SetActive(false);
        uiTut.hand = hand.transform;
        line._UITut = uiTut;
        return line;
    }

    /// The level's win panel and score page, as the scene holds them (no script opens them in this game).
    static void BuildWinPanel(GameScene s)
    {
        GameObject go = Scenes.UI("WinPanel", s.Canvas, typeof(Image), typeof(Animator), typeof(WinPanel));
        Place(go, 0f, 0f, 800f, 900f);
        WinPanel panel = go.GetComponent<WinPanel>();
        panel.starSFX = Sound("StarSFX", go.transform, PlaySoundChild._Type.SFX, 7);
        panel._SoundBehaviours = s.SoundBehaviours;
        panel.playLevelCompleteMSC = Sound("LevelCompleteMusic", go.transform, PlaySoundChild._Type.Music, 3);
        panel.roundDefaultLoc = Scenes.UI("RoundDefaultLoc", go.transform).transform;
        panel.totalScoreText = Scenes.Txt("TotalScore", go.transform);
        States(go.GetComponent<Animator>(), 0, "Show");
        GameObject page = Scenes.UI("ScorePage", go.transform, typeof(ScorePage));
        page.GetComponent<ScorePage>().deafultPos = 0f;
        // The panel starts inactive, with the score page inside it.
        go.SetActive(false);
    }
}
