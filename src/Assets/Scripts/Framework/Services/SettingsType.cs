namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// The settings the Settings service keeps.
    /// </summary>
    public enum SettingsType {
        SFX,
        ADS_ENABLED
    }
}
