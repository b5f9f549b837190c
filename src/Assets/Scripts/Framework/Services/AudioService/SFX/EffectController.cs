/*
 * Controls sound effects through the SFX setting. It creates one EffectPlayer and reads the
 * setting at construction. A settings listener keeps the setting current, and PlayEffect calls are
 * dropped while it is off.
 */
using UnityEngine;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;

namespace Assets.Scripts.Framework.Services.AudioService.SFX {
    class EffectController {

        private readonly EffectPlayer _player;

        private bool _isSfxOn = true;

        public EffectController() {
            _player = EffectPlayer.NewPlayer();
            _isSfxOn = ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX);
            ServiceLocator.GetSettings().AddSettingsListener(SettingsType.SFX, OnSfxSettingsChanged);
        }

        public void PlayEffect(Effect effect) {
            if (_isSfxOn) {
                _player.PlayEffect(effect);
            }
        }

        private void OnSfxSettingsChanged() {
            _isSfxOn = ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX);
        }

        /// <summary>
        /// Removes only the settings listener added in the constructor. The player's GameObject
        /// stays alive.
        /// </summary>
        public void Destroy() {
            ServiceLocator.GetSettings().RemoveSettingsListener(SettingsType.SFX, OnSfxSettingsChanged);
        }

    }

}
