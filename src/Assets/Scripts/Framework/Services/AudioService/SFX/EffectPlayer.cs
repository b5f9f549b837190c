/*
 * A MonoBehaviour on its own GameObject, which lasts across scene loads. It loads the AudioData
 * asset from Resources and plays effect clips through a single AudioSource.
 */
using UnityEngine;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;

namespace Assets.Scripts.Framework.Services.AudioService.SFX {
    class EffectPlayer : MonoBehaviour {

        AudioData _audioData;
        AudioSource _source;

        public EffectPlayer() { }

        /// <summary>
        /// Unity runs Awake inside AddComponent, so the returned player already has its data and
        /// source set.
        /// </summary>
        public static EffectPlayer NewPlayer() {
            GameObject player = new GameObject("EffectPlayer");
            return player.AddComponent<EffectPlayer>();
        }

        public void PlayEffect(Effect effect) {

            AudioClip audio = _audioData.GetEffectClip(effect);
            if (audio != null) {
                Play(audio);
            }
        }

        private void Play(AudioClip clip) {
            // One source serves every effect; PlayOneShot lets effects overlap on it.
            _source.PlayOneShot(clip);
        }

        private void Awake() {

            // Keeps the player across scene loads, so the one instance created by EffectController
            // survives scene changes.
            DontDestroyOnLoad(gameObject);
            // Needs an asset named AudioData in a Resources folder, because PlayEffect reads from
            // it.
            _audioData = Resources.Load<AudioData>("AudioData");
            _source = gameObject.AddComponent<AudioSource>();

        }
    }
}
