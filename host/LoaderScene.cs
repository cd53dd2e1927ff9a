// Scene 0 ("Loader"), "End-Narrative" and the vibration test screen, wired as the Inspector holds them.
// The loader plays its music and the intro narrative while GameLoad loads "GameScene" by itself; the narrative's
// clip calls GameLoad.TurnDownVolume and GameLoad.WatchedIntro near its end (animation events), which lets the
// loaded scene activate.
using UnityEngine;
using UnityEngine.UI;

public static class LoaderScene
{
    /// Seconds into the intro narrative at which its clip fades the music and reports the intro watched.
    const float TurnDownVolumeAt = 2.5f;
    const float WatchedIntroAt = 3.5f;

    public static void Build()
    {
        MakeCamera();

        // GameLoad: the music, the narrative's Animator (its clip's events call GameLoad on this object) and the
        // loading overlay with its fade Animator and bar. The whole object survives loads (GameLoad.Awake).
        GameObject loader = Scenes.Obj("GameLoad", null, typeof(AudioSource), typeof(Animator), typeof(IntroScript), typeof(GameLoad));
        AudioSource music = loader.GetComponent<AudioSource>();
        music.clip = new AudioClip { name = "LoaderMusic" };
        music.loop = true;
        Animator narrative = loader.GetComponent<Animator>();
        narrative.Play("Narrative");
        narrative.AddEvent("Narrative", "TurnDownVolume", TurnDownVolumeAt);
        narrative.AddEvent("Narrative", "WatchedIntro", WatchedIntroAt);
        Scenes.Set(loader.GetComponent<IntroScript>(), "timeToWait", WatchedIntroAt);

        GameObject overlay = Scenes.UI("LoadingCanvas", loader.transform, typeof(Animator), typeof(CanvasGroup));
        overlay.transform.localScale = new Vector3(GameScene.CanvasScale, GameScene.CanvasScale, GameScene.CanvasScale);
        Animator fade = overlay.GetComponent<Animator>();
        fade.AddTransition("FadeIn", "FadeIn");
        fade.AddTransition("FadeOut", "FadeOut");
        Image bar = Scenes.AddUI<Image>("LoadingBar", overlay.transform);
        bar.fillAmount = 0f;

        GameLoad gameLoad = loader.GetComponent<GameLoad>();
        gameLoad._Anim = fade;
        gameLoad._NarrativeAnim = narrative;
        gameLoad._audio = music;
        gameLoad.fillImage = bar;
        gameLoad.fadeInTime = 0.5f;
        gameLoad.fadeOutTime = 0.5f;
        gameLoad.tweenTimeFromAnimation = 1f;
        gameLoad.tweenTimeFromTap = 0.5f;

        // DebugManager: every skip off (they would pass the purchase); it survives loads (its Awake).
        DebugManager debug = Scenes.Add<DebugManager>("DebugManager", null);
        debug.skipToWorld = 0;
        debug.skipToLevel = 0;
        debug.shouldSkipToLevel = false;
        debug.onlyUnlockToWorld = 0;
        debug.skipToWorldFromOnline = 0;
        debug.skipToLevelFromOnline = 0;
        debug.shouldSkipToLevelFromOnline = false;
    }

    /// Where finishing world 7 leads: the closing words. GameLoad (kept from the loader) fades it in.
    public static void BuildEndNarrative()
    {
        MakeCamera();
        Transform canvas = MakeCanvas();
        Scenes.Txt("EndText", canvas, "And Ruya woke from her dream.");
    }

    /// The vibration test screen: TestIntenseVibration draws its buttons with GUILayout.
    public static void BuildVibrationTest()
    {
        MakeCamera();
        Scenes.Add<TestIntenseVibration>("VibrationTest", null);
    }

    static void MakeCamera()
    {
        GameObject cam = Scenes.Obj("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
    }

    static Transform MakeCanvas()
    {
        GameObject canvas = Scenes.UI("Canvas", null);
        canvas.transform.localScale = new Vector3(GameScene.CanvasScale, GameScene.CanvasScale, GameScene.CanvasScale);
        return canvas.transform;
    }
}
