using System;

namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// The player's on/off settings. A setting's listeners are called when its value changes.
    /// </summary>
    public interface Settings : Provider {
        bool GetSettingBool(SettingsType type);
        void SetSetting(SettingsType type, bool value);
        void AddSettingsListener(SettingsType type, Action listener);
        void RemoveSettingsListener(SettingsType type, Action listener);
    }
}
