/*
 * Provides the Audio service by passing effect requests to an EffectController. The controller is
 * created in Start, so PlayEffect and Destroy need Start to have run first.
 */
using Assets.Scripts.Framework.Services.AudioService.Dictionary;
using Assets.Scripts.Framework.Services.AudioService.SFX;

namespace Assets.Scripts.Framework.Services.AudioService {
    class AudioProvider : Audio, Provider {

        private EffectController sfx;

        public AudioProvider() {}

        public void Awake() {}

        public void Start() { sfx = new EffectController(); }

        public void Destroy() {
            sfx.Destroy();
        }

        public void PlayEffect(Effect effect) { sfx.PlayEffect(effect); }

    }
}
