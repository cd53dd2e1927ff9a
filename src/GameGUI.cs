/*
 * Opens and closes the in-game menu with a camera blur. ActivateInGameMenu is the entry point and
 * does nothing while a shape swipe is in progress. If the more-options panel is showing, it closes
 * that panel; otherwise NormalOptions toggles the menu. Opening blurs the camera through a
 * LeanTween tween, pushes a breadcrumb and pauses through GameManager; hiding reverses each step.
 * isBlurring blocks toggles while a blur tween runs, so an open and a close cannot overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class GameGUI : MonoBehaviour {


   
    [SerializeField] GameManager GameMScript;
    [SerializeField] Game _Game;
    public Animator _Anim;
    public UITargetShape _TargetShapes;
    public WorldBackButton _backButton;
    public GameObject worldBtn;
    public GameObject restartBtn;
    public WorldManager.WorldBtnMode mode;
    
    [SerializeField] RoundManager _RM;

    [SerializeField] Button[] fBButtons;

    [SerializeField] Camera _Cam;
    [SerializeField] BlurOptimized _blur;
    float defaultblur;
    bool isBlurring;
    bool menuOpen;
    bool moreOps;

    void Start()
    {
        // The inspector's blur size becomes the target of the open tween, and the blur starts at
        // zero.
        defaultblur = _blur.blurSize;
        _blur.blurSize = 0f;

        // FB buttons
        GameObject.Find("OnlineControl").GetComponent<FBControl>().SetFBButton(fBButtons);
    }

    void BlurCamOn()
    {
        _blur.enabled = true;
        isBlurring = true;
        // The blur component is enabled before the tween starts so the rise is visible. It grows
        // from 0 to defaultblur over 0.5 seconds.
        LeanTween.value(_blur.gameObject, BlurUpdate, 0f, defaultblur, 0.5f).setOnComplete(BlurCompleteOn);
    }

    void EnsureButtonShowing()
    {
        if (mode == WorldManager.WorldBtnMode.Level)
        {
            Debug.Log("Showing Button");
            _backButton.ShowButton(mode, false);
        }
    }

    void BlurCamOff()
    {
        isBlurring = true;
        // Closing is faster, 0.2 seconds, and BlurCompleteOff disables the component once the size
        // reaches 0.
        LeanTween.value(_blur.gameObject, BlurUpdate, defaultblur, 0, 0.2f).setOnComplete(BlurCompleteOff);
    }

    void BlurUpdate(float val)
    {
        _blur.blurSize = val;
    }

    void BlurCompleteOn()
    {
        _blur.enabled = true;
        isBlurring = false;
    }

    void BlurCompleteOff()
    {
        _blur.enabled = false;
        isBlurring = false;
    }

    public void OpeningMoreOptions()
    {
        _Anim.SetBool("showMore", true);
        moreOps = true;
    }

    public void ActivateInGameMenu()
    {

        if (_Game.ShapeSwiping )
        {
            return;
        }

        if (!moreOps)
        {
            NormalOptions();
        }
        else
        {
            MoreOptions();
        }
       
    }

    void MoreOptions()
    {
        _Anim.SetBool("showMore", false);
        _Anim.SetTrigger("moreOptionsClick");
        moreOps = false;
    }

    void NormalOptions()
    {
        
        if (!isBlurring )
        {
            
            // The world and restart buttons show only while in game, after the round is ready and
            // outside the round manager's end process.
            if (GameMScript.MENUSTATE == GameManager.INGAME && _Game.RoundReady  && !_RM.IsInEndProcess)
            {
                worldBtn.gameObject.SetActive(true);
                restartBtn.gameObject.SetActive(true);
            }
            else
            {
                worldBtn.gameObject.SetActive(false);
                restartBtn.gameObject.SetActive(false);
            }

            if (menuOpen)
            {
                HideInGameMenu();
            }
            else
            {
                // Opening is refused during the end process; closing is still allowed.
                if(!_RM.IsInEndProcess)
                    StartCoroutine(MenuAction());
            }
        }
    }

    /// <summary>
    /// Every step runs on the first frame; the single yield only ends the coroutine.
    /// </summary>
    IEnumerator MenuAction()
    {
        BlurCamOn();
        GameBreadCrumbs._crumbs.AddCrumb("InGameMenu");
        GameMScript.MenuPauseGame();
        _Anim.SetTrigger("SetMenu");
        _Anim.SetBool("ShowOptions", true);

        menuOpen = true;

        EnsureButtonShowing();
        yield return null;
    }

    public void HideInGameMenu()
    {
        // A close requested while the blur tween is running is ignored and is not retried.
        if (!isBlurring)
        {
            GameBreadCrumbs._crumbs.RemoveLastCrumb();
            BlurCamOff();
            _Anim.SetBool("ShowOptions", false);
            GameMScript.MenuUnPauseGame();
            menuOpen = false;
            EnsureButtonShowing();
        }
    }

    public void ExitToMenu()
    {
        GameMScript.ExitToMenu();
    }

}
