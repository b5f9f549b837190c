namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// The game's texts in the current language.
    /// </summary>
    public interface Localization : Provider {
        Language[] availableLanguages { get; }
        string GetString(LocalizationKeys key);
        void ChangeLanguage(Language language);
    }
}
