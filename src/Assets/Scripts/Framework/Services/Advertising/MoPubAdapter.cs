using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Advertising
{
    /// <summary>
    /// Wraps MoPub banner and interstitial calls. Banner commands are run in order through a queue,
    /// and ad events are passed to persistent and one-shot listeners.
    /// </summary>
    public class MoPubAdapter : Advertising, Provider
    {

        private bool _adsEnabled = true;

        private AdUnitIDStore<MoPubAdUnits> _adUnitIds;
        private bool _bannerVisible;
        private Dictionary<MoPubAdUnits, bool> _interstitialLoaded;
        private bool _bannerExists;
        /// <summary>
        /// Set by CreateMoPubBanner and cleared when the banner loads or fails to load. While it is
        /// set, queued banner commands wait.
        /// </summary>
        private bool _bannerLock;

        /// <summary>
        /// Banner commands run in the order they were queued. The queue pauses while _bannerLock is
        /// set and resumes when the banner loads.
        /// </summary>
        private Queue<Action> _bannerCommandQueue;

        private Dictionary<AdEvent, List<Action<AdEvent>>> _listeners;
        private Dictionary<AdEvent, Queue<Action<AdEvent>>> _oneTimeListeners;

        public MoPubAdapter(Dictionary<AdPlatformType, Dictionary<MoPubAdUnits, string>> adUnitIds)
        {
            _adUnitIds = new AdUnitIDStore<MoPubAdUnits>(adUnitIds);
        }

        public void Awake()
        {
            // Must run before any banner or interstitial call; ShowInterstitial reads
            // _interstitialLoaded without a null check.
            _bannerCommandQueue = new Queue<Action>();
            _interstitialLoaded = new Dictionary<MoPubAdUnits, bool>();

            MoPubManager.onAdLoadedEvent += BannerReady;
            MoPubManager.onAdFailedEvent += BannerFailed;
            MoPubManager.onAdCollapsedEvent += () => { FireListeners(AdEvent.BANNER_DISMISSED);  };

            MoPubManager.onInterstitialLoadedEvent += InterstitialReady;
            MoPubManager.onInterstitialDismissedEvent += InterstitialDismissed;
            MoPubManager.onInterstitialFailedEvent += InterstitialFailed;
            MoPubManager.onInterstitialShownEvent += () => { FireListeners(AdEvent.INTERSTITIAL_SHOWN); };
            // Gives every AdEvent an empty list and queue, so AddListener and FireListeners can
            // index by any event without checking first.
            ResetListeners();
        }

        public void Start()
        {
            _adsEnabled = ServiceLocator.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED);
            ServiceLocator.GetSettings().AddSettingsListener(SettingsType.ADS_ENABLED, OnAdSettingChange);

            foreach (MoPubAdUnits item in Enum.GetValues(typeof(MoPubAdUnits)))
            {
                // Only enum members whose names contain "interstitial", in any case, are
                // preloaded. Units with an empty ID are skipped.
                if (item.ToString().ToLower().Trim().Contains("interstitial"))
                {
                    if (_adUnitIds[item] != string.Empty)
                    {
                        PrepareInterstitial(item);
                    }
                }
            }
        }

        public void Destroy()
        {
            ServiceLocator.GetSettings().RemoveSettingsListener(SettingsType.ADS_ENABLED, OnAdSettingChange);
        }

        private void OnAdSettingChange()
        {
            _adsEnabled = ServiceLocator.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED);
            // Any change to the setting, on or off, hides and destroys a visible banner. Nothing
            // re-shows it here.
            if (_bannerVisible)
            {
                HideBanner();
            }
        }

        /// <summary>
        /// Creates a banner if it doesn't exist, and then shows it
        /// </summary>
        public void ShowBanner()
        {
            if(_adsEnabled)
            {
                // Create locks the queue, so the show waits until BannerReady. If a banner already
                // exists, create only logs a warning and does not lock, so the show runs at once.
                _bannerCommandQueue.Enqueue(CreateMoPubBanner);
                _bannerCommandQueue.Enqueue(ShowMoPubBanner);
                DequeueBannerOperation();
            }
        }

        /// <summary>
        /// Hides and destroys the banner
        /// </summary>
        public void HideBanner()
        {  
            // Queued behind any pending create or show, so hiding during a load takes effect only
            // after the banner loads. This is not gated by _adsEnabled.
            _bannerCommandQueue.Enqueue(HideMoPubBanner);
            _bannerCommandQueue.Enqueue(DestroyMoPubBanner);
            DequeueBannerOperation();
        }

        public bool IsBannerShown()
        {
            return _bannerVisible;
        }

        /// <summary>
        /// Pops a command off the queue, executing it and recursively calling this method until no commands 
        /// remain in the queue
        /// </summary>
        private void DequeueBannerOperation()
        {
            // Stops as soon as the lock is set, and BannerReady resumes the rest. Recursion depth
            // equals the number of commands drained.
            if (_bannerCommandQueue != null && _bannerCommandQueue.Count > 0 && _bannerLock == false)
            {
                    
                Action command = _bannerCommandQueue.Dequeue();
                command.Invoke();
                DequeueBannerOperation();
            }
        }

        private void CreateMoPubBanner()
        {
            if (_bannerExists == false)
            {
                MoPub.createBanner(_adUnitIds[MoPubAdUnits.BANNER],
                MoPubAdPosition.TopCenter);
                _bannerExists = true;
                // Holds later commands, such as the show, until MoPub reports the banner loaded.
                _bannerLock = true;
            }
            else
            {
                Debug.LogWarning(
                "[MoPubAdapter] Warning: Trying to create a banner when one already exists! Ignoring request...");
            }
        }

        private void DestroyMoPubBanner()
        {
            MoPub.destroyBanner();
            _bannerExists = false;
        }

        private void ShowMoPubBanner()
        {
            MoPub.showBanner(true);
            _bannerVisible = true;
        }

        private void HideMoPubBanner()
        {
            MoPub.showBanner(false);
            _bannerVisible = false;
        }

        private void BannerReady(float bannerHeight)
        {
            // Drains the queued commands, including the pending show, before listeners hear
            // BANNER_SHOWN.
            _bannerLock = false;
            DequeueBannerOperation();
            FireListeners(AdEvent.BANNER_SHOWN);
        }

        private void BannerFailed()
        {
            Debug.Log("[MoPubAdapter] Banner failed to load!");
            _bannerVisible = false;
            // Releases the queue, so the next banner command runs the ones still waiting.
            _bannerLock = false;
            FireListeners(AdEvent.BANNER_FAILED);
        }

#region interstitials

        /// <summary>
        /// Shows an interstitial ad of the unit type specified.  If no ad is available, tries to reload one
        ///     Note: Interstitials should only ever be shown in situations where the user won't want to continue gameplay
        ///     immediately afterward, e.g. Level End, teleporting to another scene, Booting the game etc
        /// </summary>
        /// <param name="unitType">MoPubAdUnits type of ad to show</param>
        public void ShowInterstitial(MoPubAdUnits unitType)
        {
            // A unit with no configured ID is refused with an error log.
            if (_adUnitIds[unitType] == String.Empty)
            {
                Debug.LogError("[MoPubAdapter] Can't show an empty ad unit! Something went wrong or you never defined a unit for " + unitType);
            }
            else
            {
                if (_adsEnabled)
                {
                    if (!_interstitialLoaded.ContainsKey(unitType) || !_interstitialLoaded[unitType])
                    {
                        Debug.Log("[MoPubAdapter] Can't show interstitial of type " + unitType +
                                  " as it hasn't been loaded yet, retrying the load...");
                        PrepareInterstitial(unitType);
                    }
                    else
                    {
                        Debug.Log("[MoPubAdapter] Showing interstital of type: " + unitType);
                        MoPub.showInterstitialAd(_adUnitIds[unitType]);
                    }
                }
            }
        }

        private void InterstitialDismissed(string adUnitId)
        {
            Debug.Log("[MoPubAdapter] Interstitial of type " + adUnitId + " dismissed!");
            MoPubAdUnits key = _adUnitIds.IDToEnum(adUnitId);
            // An empty ID is treated as the default INTERSTITIAL unit, so that unit is the one
            // reloaded.
            if (adUnitId == String.Empty)
            {
                key = MoPubAdUnits.INTERSTITIAL;
            }
            // Marked unloaded, then a new ad is requested so the next show has one ready.
            _interstitialLoaded[key] = false;
            PrepareInterstitial(key);
            FireListeners(AdEvent.INTERSTITIAL_DISMISSED);
        }
        private void InterstitialReady(string adUnitId)
        {
            Debug.Log("[MoPubAdapter] Interstitial of type '" + adUnitId + "' loaded and ready!");
            MoPubAdUnits key = _adUnitIds.IDToEnum(adUnitId);
            _interstitialLoaded[key] = true;
            FireListeners(AdEvent.INTERSTITIAL_LOADED);
        }

        public void PrepareInterstitial(MoPubAdUnits unitType)
        {
            Debug.Log("[MoPubAdapter] Loading interstitial: " + unitType);
            MoPub.requestInterstitialAd(_adUnitIds[unitType], string.Empty);
        }

        private void InterstitialFailed(string adUnitId)
        {
            Debug.Log("[MoPubAdapter] Failed to load interstitial of type: " + adUnitId);
            MoPubAdUnits key = _adUnitIds.IDToEnum(adUnitId);
            _interstitialLoaded[key] = false;
            FireListeners(AdEvent.INTERSTITIAL_FAILED);
        }
#endregion


        /// <summary>
        /// Resets all event listener queues to empty lists.  Only to be used with catch-all AdEvent callbacks,
        /// e.g. Scene devs using Level End and Back to Menu events to reset stuff
        /// </summary>
        public void ResetListeners()
        {
            _listeners = new Dictionary<AdEvent, List<Action<AdEvent>>>();
            _oneTimeListeners = new Dictionary<AdEvent, Queue<Action<AdEvent>>>();

            // New dictionaries are created, so every earlier registration is dropped, persistent
            // and single-fire alike.
            foreach(AdEvent item in Enum.GetValues(typeof(AdEvent)))
            {
                _listeners[item] = new List<Action<AdEvent>>();
                _oneTimeListeners[item] = new Queue<Action<AdEvent>>();
            }
        }

        /// <summary>
        /// Adds a specific event listener.  Allowed events are:
        /// 
        /// AdEvent.BANNER_SHOWN
        /// AdEvent.BANNER_FAILED
        /// AdEvent.BANNER_DISMISSED
        /// 
        /// AdEvent.INTERSTITIAL_LOADED
        /// AdEvent.INTERSTITIAL_FAILED
        /// AdEvent.INTERSTITIAL_SHOWN
        /// AdEvent.INTERSTITIAL_DISMISSED
        /// </summary>
        /// <param name="eventType">The enum type to bind to</param>
        /// <param name="callBack">The method to execute on Event</param>
        public void AddListener(AdEvent eventType, Action<AdEvent> callBack, bool singleFire = false)
        {
            // A callback is added at most once per event and kind. The same callback may still be
            // registered both as persistent and as single-fire.
            if (singleFire == false)
            {
                if (_listeners[eventType].Contains(callBack) == false)
                {
                    _listeners[eventType].Add(callBack);
                }
            }
            else
            {
                if (_oneTimeListeners[eventType].Contains(callBack) == false)
                {
                    _oneTimeListeners[eventType].Enqueue(callBack);
                }
            }
        }

        /// <summary>
        /// Removes a listener, so that the supplied callback is no longer used when the event is fired
        /// </summary>
        /// <param name="eventType">AdEvent Type to unbind</param>
        /// <param name="callBack"></param>
        public void RemoveListener(AdEvent eventType, Action<AdEvent> callBack)
        {
            // Removes persistent listeners only. A single-fire callback stays queued until its
            // event fires or ResetListeners runs.
            if (_listeners[eventType].Contains(callBack))
            {
                _listeners[eventType].Remove(callBack);
            }
        }

        /// <summary>
        /// Dispatches the supplied callbacks for a given event
        /// </summary>
        /// <param name="eventType"></param>
        private void FireListeners(AdEvent eventType)
        {
            Debug.Log("[MoPubAdapter] Firing " + eventType + " event!");

            // Single-fire callbacks run first and are dequeued before they run, so each fires
            // once. One enqueued for the same event during this loop also runs now.
            while (_oneTimeListeners[eventType].Count > 0)
            {
                Action<AdEvent> oneShot = _oneTimeListeners[eventType].Dequeue();
                oneShot(eventType);
            }

            // Iterates a copy, so a callback may add or remove a persistent listener for this event.
            foreach (Action<AdEvent> callback in _listeners[eventType].ToArray())
            {
                callback(eventType);
            }
        }
    }
}
