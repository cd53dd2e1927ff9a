// "GameScene", the map part: the world map (8 world buttons that stand for the levels of a world once it is open),
// the purchase prompt, the in-game menu and its settings, the heroine on the map, the dreams, the progress guide, the
// mood background and the services (sound, purchase, online log-in, error message), wired as the Inspector holds
// them. The animator controllers' part is registered here too: transitions that consume the scripts' triggers,
// the clips' events and the objects the clips show and hide.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class GameSceneMap
{
    public const int Worlds = 8;

    /// Flowers on the heroine's horn on the map; the level's horn flowers pair with them one to one, so the level
    /// must not hold more.
    public const int MenuFlowers = 40;

    public const string WebsiteUrl = "https://www.example.com/";

    public static void Build(GameScene s)
    {
        Transform canvas = s.Canvas;

        Background(canvas);
        GameColours colours = Scenes.Add<GameColours>("GameColours", null);
        colours.levelRingColour = new Color(1f, 0.84f, 0.3f, 1f);

        Sound(s);
        Moods(s);
        Binaural(s);
        Guide(s);
        Dreams(s);
        Ruya(s);
        ErrorMessage(s);

        // The back button of the map: from the purchase prompt or from a world's levels back to the worlds.
        Button back = Scenes.Btn("BackBtn", canvas);
        back.transform.localPosition = new Vector3(-420f, 860f, 0f);
        Animator backAnim = Anim(back.gameObject, "Pressed", "Show", "Hide");
        WorldBackButton backButton = back.gameObject.AddComponent<WorldBackButton>();
        Scenes.Set(backButton, "_btn", back);
        Scenes.Set(backButton, "_Anim", backAnim);

        // The purchase prompt (shown while WorldManager's "Purchased" parameter is off).
        GameObject prompt = Scenes.UI("PurchasePrompt", canvas);
        prompt.transform.localPosition = new Vector3(0f, -300f, 0f);
        Scenes.Txt("PromptText", prompt.transform, "Unlock every world");
        Button unlock = Scenes.Btn("UnlockBtn", prompt.transform);
        unlock.transform.localPosition = new Vector3(0f, -120f, 0f);
        Button restore = Scenes.Btn("RestoreBtn", prompt.transform, s.Purchaser.RestorePurchases);
        restore.transform.localPosition = new Vector3(0f, -260f, 0f);

        // The worlds, and the arrows that point at the current world or level.
        RectTransform worldParent = Scenes.AddUI<RectTransform>("Worlds", canvas);
        for (int w = 0; w < Worlds; w++)
        {
            WorldButton(s, worldParent, w);
        }
        Transform arrowParent = Scenes.UI("Arrows", canvas).transform;
        ArrowPointer[] arrows = new ArrowPointer[Worlds];
        for (int i = 0; i < Worlds; i++)
        {
            GameObject arrow = Scenes.UI("Arrow" + i, arrowParent, typeof(Image), typeof(Animator), typeof(ArrowPointer));
            arrow.transform.localPosition = WorldPosition(i) + new Vector3(0f, 140f, 0f);
            arrows[i] = arrow.GetComponent<ArrowPointer>();
            Scenes.Set(arrows[i], "_Anim", arrow.GetComponent<Animator>());
            arrows[i].img = arrow.GetComponent<Image>();
        }

        // WorldManager on "LevelSelectState" (SaveOnlineDataControl finds it by that name).
        Animator mapAnim = Anim(s.WorldManager.gameObject, "HideLevels", "WorldOpen", "HideEverything");
        mapAnim.SetBool("Purchased", true);
        mapAnim.SetBool("WorldMode", true);
        ShowWhile(mapAnim, prompt, "Purchased", false, 1);
        Animator camAnim = s.Camera.GetComponent<Animator>();
        camAnim.AddTransition("EndSequence", "EndSequence");
        WorldManager wm = s.WorldManager;
        Scenes.Set(wm, "backButton", backButton);
        Scenes.Set(wm, "unlockBtn", unlock);
        Scenes.Set(wm, "worldParent", worldParent);
        Scenes.Set(wm, "_Anim", mapAnim);
        Scenes.Set(wm, "worldImages", Scenes.Sprites("World", Worlds));
        Scenes.Set(wm, "_LevelMoodsManager", s.LevelMoodsManager);
        Scenes.Set(wm, "_Purchaser", s.Purchaser);
        Scenes.Set(wm, "_RUYA", s.RuyaInWorld);
        Scenes.Set(wm, "_RUYAInGame", s.RuyaInGame);
        wm._CamAnim = camAnim;
        wm._uiGuideProgress = s.UIGuideProgress;
        Scenes.Set(wm, "_RoundManager", s.RoundManager);
        wm.ArrowColours = new[] { Color.white, new Color(1f, 0.84f, 0.3f, 1f) };
        Scenes.Set(wm, "_GameGui", s.GameGUI);
        wm.flowerStars = Scenes.Sprites("FlowerStar", 3);
        wm.Arrows = arrows;
        Scenes.Set(wm, "_Game", s.Game);
        wm.timeFromLevelToWorld = 0.5f;
        Scenes.Set(wm, "_Dream", s.DreamParent);
        wm.planetToLevelWaitingTime = 0.3f;

        Scenes.Set(s.Purchaser, "_WM", wm);

        // The online log-in: a button on the map with the saving tick (or cross), another in the settings.
        Button login = Scenes.Btn("LoginBtn", canvas);
        login.transform.localPosition = new Vector3(420f, 860f, 0f);
        CrossPlatformSavingBtn saving = login.gameObject.AddComponent<CrossPlatformSavingBtn>();
        saving.tickImage = Scenes.UI("Tick", login.transform, typeof(Image));
        saving.crossImage = Scenes.UI("Cross", login.transform, typeof(Image));
        saving.tickImage.SetActive(false);

        Menu(s, backButton, login);

        GameMode mode = s.GameMode;
        mode.templateLevel = new LevelStat();
        mode._levelMoodsManager = s.LevelMoodsManager;
        mode.levelParent = s.XManager.transform;
        Scenes.Set(mode, "_Game", s.Game);
        mode.activateTestLevel = false;
        mode._Rm = s.RoundManager;

        s.GameControl.deletePlayerProgress = false;
        s.GameControl.skipTutorial = false;
    }

    /// One world button: in world mode a world, in level mode level `w` of the open world.
    static void WorldButton(GameScene s, Transform parent, int w)
    {
        GameObject go = Scenes.UI("World" + w, parent, typeof(Image), typeof(Button), typeof(Animator),
            typeof(LevelStatManager), typeof(WorldSelectionBTNPrefab), typeof(World));
        go.tag = "World";
        go.transform.localPosition = WorldPosition(w);
        Transform t = go.transform;

        GameObject frame = Scenes.UI("Frame", t, typeof(CanvasGroup));
        Image planet = Scenes.AddUI<Image>("Planet", frame.transform);
        Image ring = Scenes.AddUI<Image>("Ring", frame.transform);
        Text numeral = Scenes.Txt("Numeral", frame.transform);
        GameObject completed = Scenes.UI("Completed", t, typeof(Image));
        GameObject unlocked = Scenes.UI("Unlocked", t, typeof(Image));
        GameObject unPurchased = Scenes.UI("UnPurchased", t, typeof(Image));
        GameObject lockIcon = Scenes.UI("Lock", t, typeof(Image));
        GameObject smallLock = Scenes.UI("SmallLock", t, typeof(Image));
        GameObject petalsDefault = Scenes.UI("PetalsDefault", t, typeof(Image));
        GameObject[] petals = new GameObject[3];
        for (int i = 0; i < petals.Length; i++)
        {
            petals[i] = Scenes.UI("Petals" + (i + 1), t, typeof(Image));
        }

        // The dream icon around a level button; its button replays the level's dream.
        GameObject dream = Scenes.UI("Dream", t);
        GameObject dreamRotation = Scenes.UI("DreamRotation", dream.transform);
        Image dreamIcon = Scenes.AddUI<Image>("DreamIcon", dreamRotation.transform);
        dreamIcon.transform.localPosition = new Vector3(0f, 120f, 0f);
        Button dreamButton = Scenes.Btn("DreamBtn" + w, dreamIcon.transform);
        dream.SetActive(false);

        PlaySoundChild sfx = SoundChild(go, PlaySoundChild._Type.SFX);

        Animator anim = Anim(go, "HideButton", "Normal", "ShowLevel", "ShowWorld", "JustCompleted", "JustUnlocked");
        // The unlock clip opens the lock and hides it at its end.
        anim.AddEvent("JustUnlocked", "TurnOffLockedState", 1.5f);
        // Turning back into a world button takes the level's dream icon away.
        anim.AddBehaviour(new Activates { target = dream, active = false }, "ShowWorld");

        WorldSelectionBTNPrefab look = go.GetComponent<WorldSelectionBTNPrefab>();
        look._WorldText = numeral;
        look._Anim = anim;
        Scenes.Set(look, "worldImage", planet);
        look.setToOpen = false;
        Scenes.Set(look, "_LevelCompleted", completed);
        Scenes.Set(look, "_Unlocked", unlocked);
        Scenes.Set(look, "_unPurchased", unPurchased);
        Scenes.Set(look, "frame", frame.GetComponent<CanvasGroup>());
        Scenes.Set(look, "dreamGameObject", dream.transform);
        Scenes.Set(look, "dreamRotation", dreamRotation.transform);
        Scenes.Set(look, "dreamIcon", dreamIcon);
        Scenes.Set(look, "dreamButton", dreamButton);
        Scenes.Set(look, "ring", ring);
        look._SFX = sfx;
        Scenes.Set(look, "completedPetals", petals);
        Scenes.Set(look, "completedPetalsDefault", petalsDefault);
        look._Lock = lockIcon;
        look.smallLockIcon = smallLock;

        LevelStatManager lsm = go.GetComponent<LevelStatManager>();
        TheDream theDream = DreamOf(s, w);
        LevelData.FillWorld(lsm, theDream, w);
        Scenes.Set(lsm, "_Dreams", theDream);

        World world = go.GetComponent<World>();
        Scenes.Set(world, "_LevelStatM", lsm);
        world.hasSnow = w == 4 || w == 5;
        Scenes.Set(world, "freeWorlds", 2);
    }

    static Vector3 WorldPosition(int w)
    {
        // Two columns of four, the first world at the bottom left.
        return new Vector3(w % 2 == 0 ? -220f : 220f, -600f + (w / 2) * 380f, 0f);
    }

    static TheDream DreamOf(GameScene s, int w)
    {
        TheDream[] dreams = (TheDream[])Inspector.Get(s.DreamParent, "dreams");
        return dreams[w];
    }

    /// The dream bubble and one TheDream a world, kept under a hidden parent until shown.
    static void Dreams(GameScene s)
    {
        Transform t = s.DreamParent.transform;
        GameObject show = Scenes.UI("DreamShow", t);
        GameObject hidden = Scenes.UI("DreamHidden", t);
        hidden.SetActive(false);
        GameObject bubble = Scenes.UI("DreamBubble", t, typeof(Image));
        Animator bubbleAnim = Anim(bubble, "show", "hide");
        TheDream[] dreams = new TheDream[Worlds];
        for (int w = 0; w < Worlds; w++)
        {
            GameObject d = Scenes.UI("Dream" + w, hidden.transform, typeof(Image), typeof(Animator), typeof(TheDream));
            dreams[w] = d.GetComponent<TheDream>();
            Scenes.Set(dreams[w], "_Anim", Anim(d, "ShowDream"));
        }
        DreamParent parent = s.DreamParent;
        Scenes.Set(parent, "dreamShowParent", show.transform);
        Scenes.Set(parent, "dreamHiddentParent", hidden.transform);
        Scenes.Set(parent, "dreamBubbleAnim", bubbleAnim);
        Scenes.Set(parent, "dreams", dreams);
        parent.defaultDreamTime = 3f;
    }

    /// The heroine on the map: her flowers on the horn, the snow, the tap and yawn animations.
    static void Ruya(GameScene s)
    {
        RuyaInWorld ruya = s.RuyaInWorld;
        GameObject go = ruya.gameObject;
        go.transform.localPosition = new Vector3(0f, 300f, 0f);
        Animator anim = go.AddComponent<Animator>();
        anim.Play("Idle");
        anim.AddBehaviour(new YawnTimer(), "Idle");
        foreach (string clip in new[] { "Yawn", "Tapped", "eyesOpen", "Purchased", "GameComplete", "Ruya_Intro", "ExitLost", "ExitWon", "ExitToMenu" })
        {
            anim.AddTransition(clip, clip);
            anim.AddBehaviour(new BackTo { state = "Idle" }, clip);
        }
        anim.AddBehaviour(new RuyaTapLogic(), "Tapped");
        anim.AddTransition("InAppPurchase", "InAppPurchase");
        ruya._Anim = anim;

        GameObject image = Scenes.UI("RuyaImage", go.transform, typeof(Image), typeof(EventTrigger));
        GameObject snow = Scenes.UI("Snow", go.transform, typeof(Animator));
        PerlinShake shake = go.AddComponent<PerlinShake>();
        shake._Cam = s.Camera;
        shake.duration = 0.5f;
        shake.speed = 1f;
        shake.magnitude = 0.1f;
        ruya._Shake = shake;
        Scenes.Set(ruya, "_SnowAnim", snow.GetComponent<Animator>());
        Scenes.Set(ruya, "trigger", new[] { image.GetComponent<EventTrigger>() });

        Transform horn = Scenes.UI("Horn", go.transform).transform;
        horn.localPosition = new Vector3(0f, 150f, 0f);
        for (int i = 0; i < MenuFlowers; i++)
        {
            GameObject f = Scenes.UI("MenuFlower" + i, horn, typeof(Animator), typeof(Rigidbody), typeof(RuyaFlowerInMenu));
            f.transform.localPosition = new Vector3(-100f + (i % 10) * 22f, (i / 10) * 20f, 0f);
            Animator fa = Anim(f, "Fall", "Default", "NowShow");
            fa.AddTransition("Activate", "Activate");
            fa.AddBehaviour(new ShowFlower(), "Activate");
            Rigidbody rb = f.GetComponent<Rigidbody>();
            rb.isKinematic = true;
            Image blossom = Scenes.AddUI<Image>("Blossom", f.transform);
            RuyaFlowerInMenu flower = f.GetComponent<RuyaFlowerInMenu>();
            flower.rb = rb;
            Scenes.Set(flower, "_Anim", fa);
            Scenes.Set(flower, "_ObjectSounds", SoundChild(f, PlaySoundChild._Type.SFX));
            flower.flowerTransform = f.transform;
            Scenes.Set(flower, "FlowerTypeSpriteImage", blossom);
        }
        ruya.flowerParent = horn;
        ruya.flowerNewParent = Scenes.UI("FallenFlowers", go.transform).transform;
    }

    /// The in-game menu (opened by MenuBtn on the map and in a level) and its more options: the settings.
    static void Menu(GameScene s, WorldBackButton backButton, Button login)
    {
        GameGUI gui = s.GameGUI;
        Animator anim = Anim(gui.gameObject, "SetMenu", "moreOptionsClick");
        Button menuBtn = s.MenuBtn.GetComponent<Button>();
        menuBtn.onClick.AddListener(gui.ActivateInGameMenu);
        s.MenuBtn.transform.localPosition = new Vector3(420f, -860f, 0f);
        // Game hides the menu button as a level ends; the map's clip that brings the level view back
        // ("WorldOpen", after every level) shows it again.
        Animator mapAnim = s.WorldManager.GetComponent<Animator>();
        mapAnim.AddBehaviour(new Activates { target = s.MenuBtn }, "WorldOpen");

        GameObject menu = Scenes.UI("InGameMenu", gui.transform, typeof(Image));
        ShowWhile(anim, menu, "ShowOptions", true, 1);
        // Leaving to the map and restarting close the menu too (a second entry in their OnClick lists).
        Button worldBtn = Scenes.Btn("WorldBtn", menu.transform, s.Game.BackToMainMenu);
        worldBtn.onClick.AddListener(gui.HideInGameMenu);
        Button restartBtn = Scenes.Btn("RestartBtn", menu.transform, s.Game.RestartLvlClicked);
        restartBtn.onClick.AddListener(gui.HideInGameMenu);
        Scenes.Btn("CloseMenuBtn", menu.transform, gui.HideInGameMenu);
        Scenes.Btn("MoreBtn", menu.transform, gui.OpeningMoreOptions);

        GameObject more = Scenes.UI("MoreOptions", menu.transform);
        ShowWhile(anim, more, "showMore", true, 2);
        Slider slider = Scenes.AddUI<Slider>("BinauralSlider", more.transform);
        slider.minValue = 0f;
        slider.maxValue = 1f;
        slider.value = 0.5f;
        slider.onValueChanged.AddListener(s.BinuralBeatsManager.SetVolume);
        Scenes.Set(s.BinuralBeatsManager, "binuralSlider", slider);

        Button website = Scenes.Btn("WebsiteBtn", more.transform);
        OpenURL url = website.gameObject.AddComponent<OpenURL>();
        url.URL = WebsiteUrl;
        website.onClick.AddListener(url.urlLinkOrWeb);

        Button reset = Scenes.Btn("ResetBtn", more.transform, s.WorldManager.ResetGame);
        ResetBTN resetBtn = reset.gameObject.AddComponent<ResetBTN>();
        Scenes.Set(resetBtn, "_btn", reset);
        Scenes.Set(resetBtn, "_Anim", Anim(reset.gameObject, "Pressed"));

        Button settingsLogin = Scenes.Btn("SettingsLoginBtn", more.transform);

        GameBreadCrumbs crumbs = Scenes.Add<GameBreadCrumbs>("GameBreadCrumbs", null);
        crumbs._GameGUI = gui;
        crumbs._Game = s.Game;

        Scenes.Set(gui, "GameMScript", s.GameManager);
        Scenes.Set(gui, "_Game", s.Game);
        gui._Anim = anim;
        gui._TargetShapes = s.UITargetShape;
        gui._backButton = backButton;
        gui.worldBtn = worldBtn.gameObject;
        gui.restartBtn = restartBtn.gameObject;
        gui.mode = WorldManager.WorldBtnMode.World;
        Scenes.Set(gui, "_RM", s.RoundManager);
        Scenes.Set(gui, "fBButtons", new[] { login, settingsLogin });
        Scenes.Set(gui, "_Cam", s.Camera);
        Scenes.Set(gui, "_blur", s.Camera.GetComponent<BlurOptimized>());
    }

    /// The mood background: four mood images that turn and take turns.
    static void Background(Transform canvas)
    {
        GameObject bg = Scenes.UI("DynamicBackground", canvas);
        bg.transform.SetAsFirstSibling();
        var rects = new System.Collections.Generic.List<RectTransform>();
        for (int i = 0; i < 4; i++)
        {
            rects.Add(Scenes.UI("Mood" + i, bg.transform, typeof(Image)).GetComponent<RectTransform>());
        }
        bg.AddComponent<DynamicBackground>().moodRects = rects;
    }

    /// The world's mood behind the map and its ambience.
    static void Moods(GameScene s)
    {
        GameObject go = s.LevelMoodsManager.gameObject;
        Animator anim = Anim(go, "ChangeWorld", "Purchased", "LevelBegin");
        PlaySoundChild ambience = SoundChild(go, PlaySoundChild._Type.Ambience);
        LevelMoodsManager moods = s.LevelMoodsManager;
        Scenes.Set(moods, "_Anim", anim);
        Scenes.Set(moods, "_Ambience", ambience);
        Scenes.Set(moods, "worldAmbienceClips", new[] { 0, 1, 2, 3, 4, 5, 6, 7 });
        Scenes.Set(moods, "worldChangeTime", 0.5f);

        // Mushrooms in the mood scene pop up one after another.
        GameObject shrooms = Scenes.Obj("Mushrooms", go.transform, typeof(Animator));
        Animator shroomAnim = shrooms.GetComponent<Animator>();
        shroomAnim.Play("Idle");
        shroomAnim.AddBehaviour(new mushroomIntro(), "Idle");
        shroomAnim.AddTransition("shroom-intro", "Intro");
    }

    static void Binaural(GameScene s)
    {
        Transform t = s.BinuralBeatsManager.transform;
        AudioSource right = Scenes.Add<AudioSource>("RightEar", t);
        AudioSource left = Scenes.Add<AudioSource>("LeftEar", t);
        right.clip = new AudioClip { name = "BinauralRight" };
        left.clip = new AudioClip { name = "BinauralLeft" };
        right.loop = true;
        left.loop = true;
        Scenes.Set(s.BinuralBeatsManager, "rightEar", right);
        Scenes.Set(s.BinuralBeatsManager, "leftEar", left);
    }

    static void Guide(GameScene s)
    {
        GameObject go = s.UIGuideProgress.gameObject;
        go.transform.localPosition = new Vector3(0f, -860f, 0f);
        Animator anim = Anim(go, "Init", "SetProgress", "BetweenLevels");
        Image fill = Scenes.AddUI<Image>("Fill", go.transform);
        Text text = Scenes.Txt("ProgressText", go.transform);
        Scenes.Set(s.UIGuideProgress, "_Anim", anim);
        Scenes.Set(s.UIGuideProgress, "progressFill", fill);
        Scenes.Set(s.UIGuideProgress, "progressText", text);
    }

    static void ErrorMessage(GameScene s)
    {
        Text text = Scenes.Txt("MessageText", s.ErrorMessage.transform);
        Scenes.Set(s.ErrorMessage, "messageText", text);
        Scenes.Set(s.ErrorMessage, "showTime", 3f);
    }

    /// The sound: blank clips by id, two music sources with the low pass, a pool of effect sources, two ambience
    /// sources each with its high pass. The sources are children so they survive loads with SoundController.
    static void Sound(GameScene s)
    {
        Transform t = s.SoundController.transform;
        GameObject music = Scenes.Obj("Music", t, typeof(AudioLowPassFilter));
        AudioSource[] musicSources = { music.AddComponent<AudioSource>(), music.AddComponent<AudioSource>() };
        GameObject sfx = Scenes.Obj("SFX", t);
        AudioSource[] sfxSources = new AudioSource[8];
        for (int i = 0; i < sfxSources.Length; i++)
        {
            sfxSources[i] = sfx.AddComponent<AudioSource>();
        }
        AudioSource[] ambienceSources = new AudioSource[2];
        AudioHighPassFilter[] highPass = new AudioHighPassFilter[2];
        for (int i = 0; i < ambienceSources.Length; i++)
        {
            GameObject a = Scenes.Obj("Ambience" + i, t, typeof(AudioSource), typeof(AudioHighPassFilter));
            ambienceSources[i] = a.GetComponent<AudioSource>();
            highPass[i] = a.GetComponent<AudioHighPassFilter>();
        }
        SoundController sc = s.SoundController;
        Scenes.Set(sc, "musicClips", Scenes.Clips("Music", 16));
        Scenes.Set(sc, "sfxClips", Scenes.Clips("SFX", 64));
        Scenes.Set(sc, "ambienceClips", Scenes.Clips("Ambience", Worlds));
        Scenes.Set(sc, "musicSources", musicSources);
        Scenes.Set(sc, "sfxSources", sfxSources);
        Scenes.Set(sc, "ambienceSources", ambienceSources);
        Scenes.Set(sc, "musicLowPass", music.GetComponent<AudioLowPassFilter>());
        Scenes.Set(sc, "ambienceHighPass", highPass);
    }

    static PlaySoundChild SoundChild(GameObject go, PlaySoundChild._Type type)
    {
        PlaySoundChild p = go.AddComponent<PlaySoundChild>();
        p.Trigger = PlaySoundChild._Trigger.None;
        p.SoundType = type;
        p.SingleUse = false;
        return p;
    }

    /// The object's Animator (added if missing) with a state for each trigger, which the trigger starts (so the
    /// trigger is consumed as the controller would).
    static Animator Anim(GameObject go, params string[] triggers)
    {
        Animator anim = go.GetComponent<Animator>();
        if (anim == null)
        {
            anim = go.AddComponent<Animator>();
        }
        foreach (string t in triggers)
        {
            anim.AddTransition(t, t);
        }
        return anim;
    }

    /// The clips of a layer show `target` while the bool parameter `param` is `value` and hide it otherwise.
    static void ShowWhile(Animator anim, GameObject target, string param, bool value, int layer)
    {
        string state = "Show " + target.name;
        anim.AddBehaviour(new Shows { target = target, param = param, value = value }, state);
        anim.Play(state, layer);
        target.SetActive(anim.GetBool(param) == value);
    }

    /// A clip that animates an object's active flag after a bool parameter.
    sealed class Shows : StateMachineBehaviour
    {
        internal GameObject target;
        internal string param;
        internal bool value;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Apply(animator);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Apply(animator);
        }

        void Apply(Animator animator)
        {
            bool show = animator.GetBool(param) == value;
            if (target != null && target.activeSelf != show)
            {
                target.SetActive(show);
            }
        }
    }

    /// A clip that shows (or hides) an object when its state starts.
    sealed class Activates : StateMachineBehaviour
    {
        internal GameObject target;
        internal bool active = true;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (target != null)
            {
                target.SetActive(active);
            }
        }
    }

    /// The exit of a one-off clip: once it has played, the layer goes back to `state`.
    sealed class BackTo : StateMachineBehaviour
    {
        internal string state;
        bool requested;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            requested = false;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!requested && stateInfo.normalizedTime >= 1f)
            {
                requested = true;
                animator.Play(state, layerIndex);
            }
        }
    }
}
