using System.Collections.Generic;
using Assets.Scripts.Framework.CPReporting;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Advertising;
using Assets.Scripts.Framework.Services.Analytics;
using Assets.Scripts.Framework.Services.Analytics.Implementations.GramAnalytics;
using Assets.Scripts.Framework.Services.AudioService;
using Assets.Scripts.Framework.Storage;

namespace Assets.Scripts.Game {
    /// <summary>
    /// Sets the services up once a run: creates each, awakes them all, then starts them all.
    /// </summary>
    public static class Config {

        /// <summary>
        /// Crypter key (hex) and IV of the storage file.
        /// </summary>
        public const string STORAGE_KEY = "5fd5d78a38f68708f9c5d8de2a08fe4e";
        public static readonly byte[] STORAGE_IV = { 0x45, 0x62, 0x2A, 0x15, 0x0F, 0x76, 0x29, 0x23, 0xA1, 0x7B, 0x59, 0x55, 0x16, 0x22, 0x16, 0xD2 };

        /// <summary>
        /// In awake order; null until Initialize runs.
        /// </summary>
        private static List<Provider> _services;

        public static void Initialize() {
            if (_services != null) {
                return;
            }

            EncryptedStorage storage = new EncryptedStorage(STORAGE_KEY, STORAGE_IV);
            SettingsProvider settings = new SettingsProvider();
            UserServiceProvider userService = new UserServiceProvider();
            FinanceProvider finance = new FinanceProvider();
            HighScoreProvider highScore = new HighScoreProvider();
            LocalizationProvider localization = new LocalizationProvider();
            NotificationProvider notification = new NotificationProvider();
            MoPubAdapter advertising = new MoPubAdapter(new Dictionary<AdPlatformType, Dictionary<MoPubAdUnits, string>> {
                { AdPlatformType.Android, new Dictionary<MoPubAdUnits, string> {
                    { MoPubAdUnits.BANNER, "android-banner-unit" },
                    { MoPubAdUnits.INTERSTITIAL, "android-interstitial-unit" }
                } },
                { AdPlatformType.iOS, new Dictionary<MoPubAdUnits, string> {
                    { MoPubAdUnits.BANNER, "ios-banner-unit" },
                    { MoPubAdUnits.INTERSTITIAL, "ios-interstitial-unit" }
                } }
            });
            AnalyticsProxy analytics = new AnalyticsProxy(new List<Analytics> { new GramAnalyticsAdapter() });
            AudioProvider audio = new AudioProvider();
            RewardedVideoAdapter videoAD = new RewardedVideoAdapter();

            ServiceLocator.Register(advertising, analytics, audio, storage, finance, highScore, localization,
                notification, settings, userService, videoAD);

            // Storage comes first: the others read it as they awake.
            _services = new List<Provider> {
                storage, settings, userService, finance, highScore, localization, notification,
                advertising, analytics, audio, videoAD,
                new UnityGamePerf(AppSettings.version), new ChallengeProvider(), new ABTestManager()
            };
            foreach (Provider service in _services) {
                service.Awake();
            }
            foreach (Provider service in _services) {
                service.Start();
            }
        }

        /// <summary>
        /// Destroys the services in reverse order, so the next Initialize starts a fresh run. Lets
        /// a test restart the app in the same process.
        /// </summary>
        public static void Reset() {
            if (_services == null) {
                return;
            }
            for (int i = _services.Count - 1; i >= 0; i--) {
                _services[i].Destroy();
            }
            _services = null;
        }
    }
}
