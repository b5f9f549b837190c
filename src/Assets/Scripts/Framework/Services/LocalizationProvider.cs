/*
 * Looks texts up in a static table of two languages and reads the chosen language from an int in
 * the DB on every call. Nothing is cached, so ChangeLanguage takes effect on the next GetString.
 * availableLanguages lists the same two languages as the table. Awake, Start and Destroy do
 * nothing, but the DB must be registered before any lookup.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// The game's texts in English and German. The chosen language is kept in the DB.
    /// </summary>
    public class LocalizationProvider : Localization {

        private const string LANGUAGE_KEY = "language";

        /// <summary>
        /// Both languages hold the same seventeen keys. A key missing from the chosen language
        /// makes the indexer in GetString throw KeyNotFoundException. The DOUBLE_COINS_QUESTION
        /// texts keep a {0} placeholder, which the caller must fill.
        /// </summary>
        private static readonly Dictionary<Language, Dictionary<LocalizationKeys, string>> _strings = new Dictionary<Language, Dictionary<LocalizationKeys, string>> {
            { Language.English, new Dictionary<LocalizationKeys, string> {
                { LocalizationKeys.GREAT, "Great!" },
                { LocalizationKeys.FANTASTIC, "Fantastic!" },
                { LocalizationKeys.AMAZING, "Amazing!" },
                { LocalizationKeys.AWESOME, "Awesome!" },
                { LocalizationKeys.SUPER, "Super!" },
                { LocalizationKeys.BRILLIANT, "Brilliant!" },
                { LocalizationKeys.OUTSTANDING, "Outstanding!" },
                { LocalizationKeys.CREATIVE, "Creative!" },
                { LocalizationKeys.INNOVATIVE, "Innovative!" },
                { LocalizationKeys.MASTERPIECE, "Masterpiece!" },
                { LocalizationKeys.COINS, "Coins" },
                { LocalizationKeys.DOUBLE_COINS_QUESTION, "Watch a video to get {0}x coins?" },
                { LocalizationKeys.SOUNDS_ON, "Sounds on" },
                { LocalizationKeys.SOUNDS_OFF, "Sounds off" },
                { LocalizationKeys.NOTIFICATIONS_ON, "Notifications on" },
                { LocalizationKeys.NOTIFICATIONS_OFF, "Notifications off" },
                { LocalizationKeys.TAP_TO_SWAP_PIECES, "Tap to swap pieces" }
            } },
            { Language.German, new Dictionary<LocalizationKeys, string> {
                { LocalizationKeys.GREAT, "Toll!" },
                { LocalizationKeys.FANTASTIC, "Fantastisch!" },
                { LocalizationKeys.AMAZING, "Erstaunlich!" },
                { LocalizationKeys.AWESOME, "Klasse!" },
                { LocalizationKeys.SUPER, "Super!" },
                { LocalizationKeys.BRILLIANT, "Brillant!" },
                { LocalizationKeys.OUTSTANDING, "Hervorragend!" },
                { LocalizationKeys.CREATIVE, "Kreativ!" },
                { LocalizationKeys.INNOVATIVE, "Einfallsreich!" },
                { LocalizationKeys.MASTERPIECE, "Meisterwerk!" },
                { LocalizationKeys.COINS, "Münzen" },
                { LocalizationKeys.DOUBLE_COINS_QUESTION, "Ein Video ansehen für {0}x Münzen?" },
                { LocalizationKeys.SOUNDS_ON, "Ton an" },
                { LocalizationKeys.SOUNDS_OFF, "Ton aus" },
                { LocalizationKeys.NOTIFICATIONS_ON, "Benachrichtigungen an" },
                { LocalizationKeys.NOTIFICATIONS_OFF, "Benachrichtigungen aus" },
                { LocalizationKeys.TAP_TO_SWAP_PIECES, "Tippe, um Teile zu tauschen" }
            } }
        };

        public Language[] availableLanguages {
            // A new array is built on each get, so a caller who changes it does not change what
            // later calls return.
            get { return new Language[] { Language.English, Language.German }; }
        }

        public void Awake() {}

        public void Start() {}

        public void Destroy() {}

        /// <summary>
        /// English is the default language.
        /// </summary>
        public string GetString(LocalizationKeys key) {
            // The language is stored as its enum's int value. When nothing is stored, this falls
            // back to English's value.
            Language language = (Language)ServiceLocator.GetDB().GetInt(LANGUAGE_KEY, (int)Language.English);
            // A stored int with no entry in the table reads English instead of throwing.
            if (!_strings.ContainsKey(language)) {
                language = Language.English;
            }
            return _strings[language][key];
        }

        public void ChangeLanguage(Language language) {
            // The change is saved at once and no listener is told, so texts already read keep the
            // old language until they are read again.
            ServiceLocator.GetDB().SetInt(LANGUAGE_KEY, (int)language, true);
        }
    }
}
