/*
 * Holds one instance of each of eleven services in static fields. Register fills all of them in a
 * single call, and the getters return them unchanged. Nothing is created here: until Register
 * runs, every getter returns null, and a second Register replaces all eleven. Services read each
 * other through these getters, so they must be registered before any of them is awoken.
 */
namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// Hands out the running services. Config registers them once a run.
    /// </summary>
    public static class ServiceLocator {

        private static Advertising.Advertising _advertising;
        private static Analytics.Analytics _analytics;
        private static Audio _audio;
        private static DB _db;
        private static Finance _finance;
        private static HighScore _highScore;
        private static Localization _localization;
        private static Notification _notification;
        private static Settings _settings;
        private static UserService _userService;
        private static VideoAD _videoAD;

        /// <summary>
        /// Internal, so only code in this assembly can swap the services. The arguments are stored
        /// as given, nulls included.
        /// </summary>
        internal static void Register(Advertising.Advertising advertising, Analytics.Analytics analytics, Audio audio,
            DB db, Finance finance, HighScore highScore, Localization localization, Notification notification,
            Settings settings, UserService userService, VideoAD videoAD) {
            _advertising = advertising;
            _analytics = analytics;
            _audio = audio;
            _db = db;
            _finance = finance;
            _highScore = highScore;
            _localization = localization;
            _notification = notification;
            _settings = settings;
            _userService = userService;
            _videoAD = videoAD;
        }

        /// <summary>
        /// Each getter returns whatever Register last stored, with no check.
        /// </summary>
        public static Advertising.Advertising GetAdvertising() { return _advertising; }
        public static Analytics.Analytics GetAnalytics() { return _analytics; }
        public static Audio GetAudio() { return _audio; }
        public static DB GetDB() { return _db; }
        public static Finance GetFinance() { return _finance; }
        public static HighScore GetHighScore() { return _highScore; }
        public static Localization GetLocalization() { return _localization; }
        public static Notification GetNotification() { return _notification; }
        public static Settings GetSettings() { return _settings; }
        public static UserService GetUserService() { return _userService; }
        public static VideoAD GetVideoAD() { return _videoAD; }
    }
}
