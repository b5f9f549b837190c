// Stands in for the MoPub ads plug-in: a network that always has a banner and an interstitial to
// give. Loads report a frame later through MoPubManager's events; what the phone would show is
// printed on stdout.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where a banner sits on the screen.
/// </summary>
public enum MoPubAdPosition
{
    TopCenter
}

/// <summary>
/// The plug-in's calls: one banner, and interstitials by ad unit ID.
/// </summary>
public static class MoPub
{
    private static bool _bannerExists;
    private static bool _bannerVisible;
    private static readonly HashSet<string> _loadedInterstitials = new HashSet<string>();

    public static void createBanner(string adUnitId, MoPubAdPosition position)
    {
        _bannerExists = true;
        MoPubManager.Later(() =>
        {
            if (_bannerExists)
            {
                MoPubManager.RaiseAdLoaded(50f);
            }
        });
    }

    public static void showBanner(bool shouldShow)
    {
        if (_bannerExists && _bannerVisible != shouldShow)
        {
            _bannerVisible = shouldShow;
            Console.WriteLine(shouldShow ? "[phone] banner shown" : "[phone] banner hidden");
        }
    }

    public static void destroyBanner()
    {
        showBanner(false);
        _bannerExists = false;
    }

    public static void requestInterstitialAd(string adUnitId, string keywords)
    {
        MoPubManager.Later(() =>
        {
            _loadedInterstitials.Add(adUnitId);
            MoPubManager.RaiseInterstitialLoaded(adUnitId);
        });
    }

    /// <summary>
    /// Shows a loaded interstitial: shown fires on the next frame and dismissed on the one after.
    /// </summary>
    public static void showInterstitialAd(string adUnitId)
    {
        if (!_loadedInterstitials.Remove(adUnitId))
        {
            Debug.Log("[MoPub] No interstitial loaded for " + adUnitId);
            return;
        }
        Console.WriteLine("[phone] interstitial ad shown");
        MoPubManager.Later(() =>
        {
            MoPubManager.RaiseInterstitialShown();
            MoPubManager.Later(() => MoPubManager.RaiseInterstitialDismissed(adUnitId));
        });
    }

    /// <summary>
    /// Forgets every banner and ad when the engine resets.
    /// </summary>
    internal static void Clear()
    {
        _bannerExists = false;
        _bannerVisible = false;
        _loadedInterstitials.Clear();
    }
}

/// <summary>
/// The plug-in's events, and the hidden DontDestroyOnLoad object that raises them a frame after
/// the call they answer.
/// </summary>
public class MoPubManager : MonoBehaviour
{
    public static event Action<float> onAdLoadedEvent;
    public static event Action onAdFailedEvent;
    public static event Action onAdCollapsedEvent;
    public static event Action<string> onInterstitialLoadedEvent;
    public static event Action<string> onInterstitialFailedEvent;
    public static event Action onInterstitialShownEvent;
    public static event Action<string> onInterstitialDismissedEvent;

    private static MoPubManager _instance;

    /// <summary>
    /// Runs the action on the next frame.
    /// </summary>
    internal static void Later(Action action)
    {
        if (_instance == null)
        {
            GameObject host = new GameObject("~MoPubManager");
            DontDestroyOnLoad(host);
            _instance = host.AddComponent<MoPubManager>();
        }
        _instance.StartCoroutine(NextFrame(action));
    }

    private static IEnumerator NextFrame(Action action)
    {
        yield return null;
        action();
    }

    internal static void RaiseAdLoaded(float bannerHeight) { if (onAdLoadedEvent != null) onAdLoadedEvent(bannerHeight); }
    internal static void RaiseInterstitialLoaded(string adUnitId) { if (onInterstitialLoadedEvent != null) onInterstitialLoadedEvent(adUnitId); }
    internal static void RaiseInterstitialShown() { if (onInterstitialShownEvent != null) onInterstitialShownEvent(); }
    internal static void RaiseInterstitialDismissed(string adUnitId) { if (onInterstitialDismissedEvent != null) onInterstitialDismissedEvent(adUnitId); }

    // The engine's Reset destroys this object: the plug-in starts over and forgets its listeners.
    void OnDestroy()
    {
        if (!ReferenceEquals(_instance, this))
        {
            return;
        }
        onAdLoadedEvent = null;
        onAdFailedEvent = null;
        onAdCollapsedEvent = null;
        onInterstitialLoadedEvent = null;
        onInterstitialFailedEvent = null;
        onInterstitialShownEvent = null;
        onInterstitialDismissedEvent = null;
        MoPub.Clear();
    }
}
