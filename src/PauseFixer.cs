/*
 * Merges two pause sources into one static OnAppPause event: the application's own pause callback,
 * and interstitial ads being shown or dismissed. The shared _isPaused flag keeps listeners from
 * hearing the same state twice in a row, whichever source changed it. Only the ad path also
 * forwards the state, through SendMessage, to a SceneAdapter found in the scene. The object
 * survives scene loads, so the ad subscriptions stay in place.
 */
using Assets.Scripts.Framework.Services;
using GramAnalytics;
using UnityEngine;

public class PauseFixer : MonoBehaviour {

    bool _isPaused;

    SceneAdapter _gaSceneAdapter;

    public delegate void OnAppPauseHandler(bool isPaused);

    public static event OnAppPauseHandler OnAppPause;

    public static bool isInitialized { get; private set; }

    void Awake()
    {
        isInitialized = true;
        DontDestroyOnLoad(gameObject);
        MoPubManager.onInterstitialShownEvent += HandleOnInterstitialShownEvent;
        MoPubManager.onInterstitialDismissedEvent += HandleOnInterstitialDismissedEvent;
    }

    void OnDestroy()
    {
        MoPubManager.onInterstitialShownEvent -= HandleOnInterstitialShownEvent;
        MoPubManager.onInterstitialDismissedEvent -= HandleOnInterstitialDismissedEvent;
    }

    void OnApplicationPause(bool isPaused) {

        // Unity calls this on both pause and resume. Forwarding only on a change avoids repeating
        // a state an ad already reported.
        if (_isPaused != isPaused)
        {
            _isPaused = isPaused;
            if (OnAppPause != null)
            {
                OnAppPause(isPaused);
            }
        }
    }

    void HandleOnInterstitialShownEvent()
    {
        if (!_isPaused)
        {
            Pause();
        }
    }

    void HandleOnInterstitialDismissedEvent(string obj)
    {
        if (_isPaused)
        {
            Unpause();
        }
    }

    void Pause()
    {
        _isPaused = true;
        if (OnAppPause != null)
        {
            OnAppPause(true);
        }

        SendPauseEventToGramAnalytics(true);
    }

    void Unpause()
    {
        _isPaused = false;
        if (OnAppPause != null)
        {
            OnAppPause(false);
        }

        SendPauseEventToGramAnalytics(false);
    }

    void SendPauseEventToGramAnalytics(bool isPaused)
    {
        // The lookup is cached once found and retried on each call while none exists.
        // DontRequireReceiver keeps SendMessage from logging an error if no method answers.
        if (_gaSceneAdapter == null)
        {
            _gaSceneAdapter = FindObjectOfType<SceneAdapter>();
        }
        if (_gaSceneAdapter != null)
        {
            _gaSceneAdapter.SendMessage("OnApplicationPause", isPaused, SendMessageOptions.DontRequireReceiver);
        }
    }
}
