/*
 * Looks up animation entries by key from the BlockAnimationData resource and spawns their prefabs
 * with the stored rotation.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

using GridSystem;

using Assets.Scripts.Framework.Services;

public class BlockAnimationManager : Provider, IBlockAnimationManager
{
    BlockAnimationData _data;
    Dictionary<string, BlockAnimationData.AnimationInfo> _dataDictionary;

    public BlockAnimationManager()
    {
        // The asset must exist under a Resources folder; ToDictionary throws ArgumentException if
        // two entries share a key.
        _data = Resources.Load<BlockAnimationData>("BlockAnimationData");
        _dataDictionary = _data.animations.ToDictionary(info => info.key, info => info);
    }

    /// <summary>
    /// An unknown key returns null without instantiating anything; otherwise the caller receives
    /// the new instance's MergeAnimation and owns its GameObject.
    /// </summary>
    public MergeAnimation GetAnimation(string key)
    {
        if (_dataDictionary.ContainsKey(key))
        {
            var prefab = _dataDictionary[key].prefab;
            var go = GameObject.Instantiate(prefab);

            go.transform.eulerAngles = _dataDictionary[key].rotation;

            return go.GetComponent<MergeAnimation>();
        }

        return null;
    }

    /// <summary>
    /// Same as GetAnimation but spawns the entry's sevenPrefab.
    /// </summary>
    public MergeAnimation GetSevenAnimation(string key)
    {
        if (_dataDictionary.ContainsKey(key))
        {
            var prefab = _dataDictionary[key].sevenPrefab;
            var go = GameObject.Instantiate(prefab);

            go.transform.eulerAngles = _dataDictionary[key].rotation;

            return go.GetComponent<MergeAnimation>();
        }

        return null;
    }

    public void Awake()
    {

    }

    public void Start()
    {

    }

    public void Destroy()
    {

    }
}
