using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Logs the player in with Facebook, from the log-in buttons or by itself at start when a login is
/// still valid, and hands the access token on to SaveOnlineDataControl.SignIn, which signs in
/// online and loads the saved progress. Sits on "OnlineControl" beside SaveOnlineDataControl.
/// </summary>
public class FBControl : MonoBehaviour
{
    /// <summary>
    /// True from the start of a Facebook init or log-in until its answer; the loader waits on it.
    /// </summary>
    public static bool fbLoadingIn = false;

    [SerializeField] List<string> readPermissions = new List<string> { "public_profile", "email" };

    SaveOnlineDataControl _SaveOnline;
    Button[] fbButtons = new Button[0];
    Action justLoggedInAttempt;

    private void Awake()
    {
        _SaveOnline = GetComponent<SaveOnlineDataControl>();
        // A later load of the scene: a kept login signs in again for this scene's SaveOnlineDataControl (before
        // this component on the object, so awake already), a frame ahead of WorldManager saving the merged stars.
        if (FB.IsInitialized)
        {
            OnInitComplete();
        }
    }

    /// <summary>
    /// The first load of the scene initializes FB; its answer signs a kept login in.
    /// </summary>
    void Start()
    {
        if (!FB.IsInitialized)
        {
            fbLoadingIn = true;
            FB.Init(OnInitComplete);
        }
    }

    /// <summary>
    /// A login kept from an earlier session signs in online at once.
    /// </summary>
    void OnInitComplete()
    {
        fbLoadingIn = false;
        if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
        {
            _SaveOnline.SignIn(AccessToken.CurrentAccessToken);
        }
    }

    /// <summary>
    /// Runs each time the player starts a log-in from a button, before the log-in goes ahead, so the
    /// caller can wait for the online data it will load.
    /// </summary>
    internal void SetJustLoggedInAttempt(Action attempt)
    {
        justLoggedInAttempt = attempt;
    }

    /// <summary>
    /// Each of these buttons logs in with Facebook when clicked.
    /// </summary>
    internal void SetFBButton(Button[] buttons)
    {
        fbButtons = buttons;
        for (int i = 0; i < fbButtons.Length; i++)
        {
            fbButtons[i].onClick.AddListener(LogIn);
        }
    }

    void LogIn()
    {
        // One log-in at a time; the buttons stay off until this one is answered.
        if (fbLoadingIn)
        {
            return;
        }
        fbLoadingIn = true;
        SetButtonsInteractable(false);
        if (justLoggedInAttempt != null)
        {
            justLoggedInAttempt();
        }
        if (FB.IsInitialized)
        {
            LogInWithPermissions();
        }
        else
        {
            FB.Init(LogInWithPermissions);
        }
    }

    void LogInWithPermissions()
    {
        FB.LogInWithReadPermissions(readPermissions, AuthCallback);
    }

    void AuthCallback(ILoginResult result)
    {
        fbLoadingIn = false;
        SetButtonsInteractable(true);
        if (!string.IsNullOrEmpty(result.Error) || result.Cancelled || result.AccessToken == null)
        {
            Debug.Log("Facebook log-in " + (result.Cancelled ? "cancelled" : "failed: " + result.Error));
            ErrorMessageInstance.ShowErrorMessage(result.Cancelled ? "LOG-IN CANCELLED" : "LOG-IN FAILED");
            // Whoever waits for the online data after this attempt hears that none came.
            _SaveOnline.InvokeAfterLoad();
            return;
        }
        _SaveOnline.SignIn(result.AccessToken);
    }

    void SetButtonsInteractable(bool interactable)
    {
        for (int i = 0; i < fbButtons.Length; i++)
        {
            fbButtons[i].interactable = interactable;
        }
    }
}
