/*
 * A ScriptableObject asset that pairs sound effects with audio clips, which GetEffectClip searches
 * in order.
 */
using UnityEngine;
using System;

namespace Assets.Scripts.Framework.Services.AudioService.Dictionary {
    public class AudioData : ScriptableObject {

        [Serializable]
        public struct AudioInfo {
            public Effect effect;
            public AudioClip clip;
        }

        public AudioInfo[] info;

        public AudioClip GetEffectClip(Effect effect) {

            // NEW_PIECE returns no clip, whatever the table holds.
            if (effect == Effect.NEW_PIECE) {
                return null;
            }

            if (effect == Effect.MERGE) {
                // Integer Random.Range excludes its maximum, so this picks MERGE1 to MERGE6.
                // Enum.Parse throws if the chosen name is not in Effect.
                string mergeEffect = "MERGE" + UnityEngine.Random.Range(1, 7);
                effect = (Effect)Enum.Parse(typeof(Effect), mergeEffect);
            }

            if (effect == Effect.MERGE_CHAIN_2_1) {
                // Picks MERGE_CHAIN_2_1 to MERGE_CHAIN_2_3; a roll of 1 keeps the original value.
                string mergeEffect = "MERGE_CHAIN_2_" + UnityEngine.Random.Range(1, 4);
                effect = (Effect)Enum.Parse(typeof(Effect), mergeEffect);
            }

            // The first matching entry wins. An effect with no entry returns null, which
            // EffectPlayer treats as nothing to play.
            foreach (AudioInfo item in info) {
                if (item.effect == effect) {
                    return item.clip;
                }
            }

            return null;
        }
    }

}
