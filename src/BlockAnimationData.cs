/*
 * Asset listing animation entries, each key naming a prefab, an alternate "seven" prefab and a
 * rotation.
 */
using UnityEngine;

public class BlockAnimationData : ScriptableObject
{
    [System.Serializable]
    public struct AnimationInfo
    {
        public string key;
        public GameObject prefab;
        public GameObject sevenPrefab;
        public Vector3 rotation;
    }

    public AnimationInfo[] animations;
}
