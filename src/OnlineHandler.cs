/*
 * Signs the player into Google Play Games and broadcasts the result through the static SignedIn
 * flag and the OnSignedChanged event. A single instance survives scene loads. Start configures and
 * activates the Play Games platform, then tries to sign in once. The class also offers a Firebase
 * credential sign-in path and thin wrappers for Play Games events and achievement progress.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using Firebase;
using Firebase.Auth;

using GooglePlayGames.BasicApi.Nearby;

public class OnlineHandler : MonoBehaviour
{
    public static OnlineHandler Instance;

    public static bool SignedIn;

    public delegate void SignedChangedAction(bool value);
    public event SignedChangedAction OnSignedChanged;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // A duplicate loses only this component; the first instance stays across scene loads.
            DontDestroyOnLoad(this);
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    void Start()
    {
        SignedIn = false;

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
        .RequestServerAuthCode(false).Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

        Debug.LogFormat("SignInOnClick: Play Games Configuration initialized");
        
        SignInWithPlayGames();
    }


    public void SignInWithPlayGames() {
        // Success needs both authentication and a non-empty server auth code; either failure
        // reports false.
        Social.localUser.Authenticate((bool success) => {
            if (!success) {
                Debug.LogError("SignInOnClick: Failed to Sign into Play Games Services.");
                SignedStateChanged(false);
                return;
            }
    
            // Request server side access for the current player.
            string serverAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
            if (String.IsNullOrEmpty(serverAuthCode)) {
                Debug.LogError("SignInOnClick: Signed into Play Games Services but failed to get the server auth code.");
                SignedStateChanged(false);
                return;
            }

            SignedStateChanged(true);
        });
    }

    private void SignInFirebaseWithCredential(Credential credential) {
        FirebaseAuth auth = FirebaseAuth.DefaultInstance;
        // Canceled or faulted tasks report false; otherwise the signed-in user is logged and true
        // is reported.
        auth.SignInWithCredentialAsync(credential).ContinueWith(task => {
            if (task.IsCanceled) {
                Debug.LogError("SignInOnClick was canceled.");
                SignedStateChanged(false);
                return;
            }
            if (task.IsFaulted) {
                Debug.LogError("SignInOnClick encountered an error: " + task.Exception);
                SignedStateChanged(false);
                return;
            }
    
            FirebaseUser newUser = task.Result;
            Debug.LogFormat("SignInOnClick: User signed in successfully: {0} ({1})", newUser.DisplayName, newUser.UserId);

            SignedStateChanged(true);
        });
    }

    private void SignedStateChanged(bool value)
    {
        // The static flag is set before subscribers run, so they can read it.
        SignedIn = value;
        if(OnSignedChanged != null) OnSignedChanged(value);
    }


    public void RecordEvent(string EventID, int value)
    {
        // The int is cast to uint, so a negative value wraps to a large count.
        PlayGamesPlatform.Instance.Events.IncrementEvent(EventID, (uint)value);
    }

    public void UnlockAchievement(string AchievementID, float value)
    {
        // The result of the report is ignored.
        Social.ReportProgress(AchievementID, value, (success) => { });
    }

}
