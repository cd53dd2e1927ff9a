/*
 * Loads scenes behind a fading loading screen and persists across scene loads. The first instance
 * is kept and later copies are destroyed. In scene 0 it plays music and, after 0.5 seconds, loads
 * "GameScene" as main. LoadScene runs one load at a time using the static LoadingINProgress flag.
 * Each load coroutine holds activation, tweens the fill image, decides when to activate, fades the
 * screen and audio, runs the stored after-load action, then clears the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameLoad : MonoBehaviour {

    static GameLoad gLoad = null;
    public Animator _Anim;
    public Animator _NarrativeAnim;
    public AudioSource _audio;

    public float fadeInTime;
    public float fadeOutTime;

    public static bool LoadingINProgress;

    public System.Action _ActionsAfterLoad;

    /// <summary>
    /// ID of the current volume tween. It is cancelled before each new fade so two fades never
    /// fight over _audio.volume.
    /// </summary>
    int volumeTween;
	
	public float tweenTimeFromAnimation;
	public float tweenTimeFromTap;
    bool justWatched;
    int idTween;
    public Image fillImage;

    public delegate void AfterLoad();

    public enum LoadSceneType
    {
        intro, main, end, mainFromEnd
    }
    
    // Singleton Pattern
    void Awake()
    {

        if (!ES2.initialised)
        {
            ES2.Init();
        }

        if (gLoad == null)
        {
            DontDestroyOnLoad(gameObject);
            gLoad = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if(SceneManager.GetActiveScene().buildIndex == 0)
        {
            _audio.Play();
            // delay to make music play smoothly
            Invoke("MStart", 0.5f);
        }
    }

    void MStart ()
    {
        gLoad.LoadScene("GameScene", LoadSceneType.main);

    }

    public void WatchedIntro ()
    {
        justWatched = true;
    }

    

    public void TurnDownVolume()
    {
        LeanTween.cancel(volumeTween);
        volumeTween = LeanTween.value(gameObject, _audio.volume, 0f, tweenTimeFromAnimation).setOnUpdate(AudioUpdate).id;
    }

    /// <summary>
    /// Static entry point; it needs the persistent gLoad to have run Awake.
    /// </summary>
    public static void LoadAScene (string sceneName, LoadSceneType loadType, System.Action _afterLoad = null)
    {
        gLoad.LoadScene(sceneName, loadType, _afterLoad);
    }

    void LoadScene (string sceneName, LoadSceneType loadType, System.Action _afterLoad = null)
    {
        // A request made while a load is running is ignored, including its after-load action.
        if (!LoadingINProgress)
        {
            // A null argument leaves any stored action unchanged.
            if (_afterLoad != null)
            {
                _ActionsAfterLoad = _afterLoad;
            }
            LoadingINProgress = true;

            // Only main, end and mainFromEnd are handled. An intro request is dropped and clears
            // LoadingINProgress again.
            if (loadType == LoadSceneType.main)
            {
                StartCoroutine(LoadSceneIEnum(sceneName));
            }
            else if (loadType == LoadSceneType.end)
            {
                StartCoroutine(LoadSceneEndIEnum(sceneName));
            }
            else if (loadType == LoadSceneType.mainFromEnd)
            {
                StartCoroutine(LoadSceneEndIEnum(sceneName));
            }
            else
            {
                LoadingINProgress = false;
            }

        }
    }

    /// <summary>
    /// Used for the end and mainFromEnd types. The fade-in starts at once. While progress is below
    /// 0.9, activation is set to true each frame, so no key press is needed. showingMenu is always
    /// true, so the fade-out and the audio fade always run.
    /// </summary>
    IEnumerator LoadSceneEndIEnum (string sceneName)
    {
        string currentScene = SceneManager.GetActiveScene().name;
        AsyncOperation asyncScene = SceneManager.LoadSceneAsync(sceneName);
        asyncScene.allowSceneActivation = false;

        int id = 0;
        float progress = 0f;
        bool showingMenu = true;
        
        _Anim.SetTrigger("FadeIn");

        while (!asyncScene.isDone)
        {
            progress = asyncScene.progress;
            // Each frame starts a new 0.2-second tween from the current fill toward progress plus
            // 0.1. For example, progress 0.5 aims at 0.6, and the 0.9 that Unity reports while
            // activation is held aims at 1.0.
            id = LeanTween.value(fillImage.gameObject, fillImage.fillAmount, progress + 0.1f, 0.2f).setOnUpdate(UpdateFill).id;
           
            
            if (asyncScene.progress < 0.9f)
            {
                asyncScene.allowSceneActivation = true;
            }
            
            yield return null;
        }
        
        if (showingMenu)
        {
            _Anim.SetTrigger("FadeOut");
            LeanTween.cancel(volumeTween);
            volumeTween = LeanTween.value(gameObject, _audio.volume, 0f, tweenTimeFromTap).setOnUpdate(AudioUpdate).id;
            yield return new WaitForSeconds(tweenTimeFromTap);
        }
        
        if (_ActionsAfterLoad != null)
        {
            _ActionsAfterLoad();

            yield return new WaitForSeconds(0.1f);
            _ActionsAfterLoad = null;
        }
        yield return new WaitForSeconds(fadeOutTime);
        LoadingINProgress = false;
    }

    /// <summary>
    /// Holds main-scene activation while SaveOnlineDataControl or FBControl reports loading.
    /// </summary>
    bool isLoading
    {
        get
        {
            if(SaveOnlineDataControl.isLoading || FBControl.fbLoadingIn)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Activation waits until Unity reports 0.9 and isLoading is false. After that, it happens on
    /// any key, after WatchedIntro, or once the loading screen has been shown; otherwise the loop
    /// keeps waiting. A key pressed before that point shows the loading screen once, waits
    /// fadeInTime and disables the narrative animator.
    /// </summary>
    public IEnumerator LoadSceneIEnum (string sceneName)
    {
        string currentScene = SceneManager.GetActiveScene().name;
        AsyncOperation asyncScene = SceneManager.LoadSceneAsync(sceneName);
        asyncScene.allowSceneActivation = false;

        int id = 0;
        float progress = 0f;
        bool pressed = false;
        bool showingMenu = false;

        while (!asyncScene.isDone)
        {
            progress = asyncScene.progress;
            id = LeanTween.value(fillImage.gameObject, fillImage.fillAmount, progress + 0.1f, 0.2f).setOnUpdate(UpdateFill).id;
            
            if (asyncScene.progress < 0.9f || isLoading)
            {
                if (!showingMenu && Input.anyKey)
                {
                    _Anim.SetTrigger("FadeIn");
                    showingMenu = true;
                    yield return new WaitForSeconds(fadeInTime);
                    if(_NarrativeAnim != null)
                        _NarrativeAnim.enabled = false;
                }
            }
            else
            {
                if (Input.anyKey)
                {
                    asyncScene.allowSceneActivation = true;
                    pressed = true;
                }
                else if (justWatched)
                {
                    asyncScene.allowSceneActivation = true;
                }
                else
                {
                    if (showingMenu)
                    {
                        asyncScene.allowSceneActivation = true;
                    }
                }
                
            }
             
            yield return null;
        }

        // If the loading screen was shown, it fades out and the audio fades. If a key triggered
        // activation with no loading screen, only the audio fades. After WatchedIntro alone,
        // neither happens.
        if (showingMenu)
        {
            _Anim.SetTrigger("FadeOut");
            LeanTween.cancel(volumeTween);
            volumeTween = LeanTween.value(gameObject, _audio.volume, 0f, tweenTimeFromTap).setOnUpdate(AudioUpdate).id;
            yield return new WaitForSeconds(tweenTimeFromTap);
        }
        else if (pressed)
        {
            LeanTween.cancel(volumeTween);
            volumeTween = LeanTween.value(gameObject, _audio.volume, 0f, tweenTimeFromTap).setOnUpdate(AudioUpdate).id;
            yield return new WaitForSeconds(tweenTimeFromTap);
        }

        if (_ActionsAfterLoad != null)
        {
            _ActionsAfterLoad();

            // The stored action is cleared 0.1 seconds after it runs, so it fires once per load.
            yield return new WaitForSeconds(0.1f);
            _ActionsAfterLoad = null;
        }
        yield return new WaitForSeconds(fadeOutTime);
        // The flag is cleared only after fadeOutTime, so a new load cannot start during the fade.
        LoadingINProgress = false;
    }

    void UpdateFill(float val)
    {
        fillImage.fillAmount = val;
    }

    void AudioUpdate(float val)
    {
        _audio.volume = val;
    }
}
