/*
 * Spawns this component's toSpawnOnStart assets, which are exposed as the ToSpawn list, by running
 * the inherited EffectiveSpawn coroutine. Start does this automatically, and DebugSpawn repeats it
 * on demand, both only in play mode.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using MDS.Pooling;
using UnityEngine;
using System.Collections.Generic;
using Magic.Enum;
using UnityEngine.Pool;
using Magic.Data;
using UnityEngine.AddressableAssets;
using Sirenix.OdinInspector;

public class ObjectSpawnOnStart : BasicObjectSpawner
{
    public List<MagicAsset> toSpawnOnStart;
    public override List<MagicAsset> ToSpawn
    {
        get { return toSpawnOnStart; }
        set { toSpawnOnStart = value; }
    }
    public void Start()
    {
        if (Application.isPlaying)
        {
            // The coroutine runs on the CoroutineHandler singleton rather than on this component,
            // so disabling this object does not stop it.
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(EffectiveSpawn());
        }
    }

    public void DebugSpawn()
    {
        if (Application.isPlaying)
        {
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(EffectiveSpawn());
        }
    }
}
