using System;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// Keeps each setting in the DB under its lower-case name; every setting is on by default.
    /// </summary>
    public class SettingsProvider : Settings {

        private readonly Dictionary<SettingsType, List<Action>> _listeners = new Dictionary<SettingsType, List<Action>>();

        public void Awake() {}

        public void Start() {}

        public void Destroy() {
            _listeners.Clear();
        }

        public bool GetSettingBool(SettingsType type) {
            return ServiceLocator.GetDB().GetBool(Key(type), true);
        }

        /// <summary>
        /// Kept in memory until the DB is flushed.
        /// </summary>
        public void SetSetting(SettingsType type, bool value) {
            if (value == GetSettingBool(type)) {
                return;
            }
            ServiceLocator.GetDB().SetBool(Key(type), value, false);
            if (_listeners.ContainsKey(type)) {
                // A copy, so a listener may remove itself.
                foreach (Action listener in new List<Action>(_listeners[type])) {
                    listener();
                }
            }
        }

        public void AddSettingsListener(SettingsType type, Action listener) {
            if (!_listeners.ContainsKey(type)) {
                _listeners[type] = new List<Action>();
            }
            _listeners[type].Add(listener);
        }

        public void RemoveSettingsListener(SettingsType type, Action listener) {
            if (_listeners.ContainsKey(type)) {
                _listeners[type].Remove(listener);
            }
        }

        private static string Key(SettingsType type) {
            return type.ToString().ToLower();
        }
    }
}
