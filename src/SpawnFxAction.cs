using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// Spawns a pooled effect at the caller, under it when attached, and releases it after lifeTime
/// seconds (0 leaves the release to the effect).
/// </summary>
public class SpawnFxAction : GameAction
{
    public MagicAsset fxToSpawn;
    public Vector3 offset = Vector3.zero;
    public bool attachToCaller;
    public float lifeTime;

    public override bool ShouldAutoGetMagicAssetsDependencies => true;

    public override void Action(MonoBehaviour actionCaller)
    {
        Transform parent = attachToCaller && actionCaller ? actionCaller.transform : null;
        Vector3 position = (actionCaller ? actionCaller.transform.position : Vector3.zero) + offset;
        (GameObject fx, PooledObject pooled) = PoolManager.InstantiateAtPos(fxToSpawn, position, Quaternion.identity, parent);
        if (fx == null)
        {
            MagicDebug.DebugLogError("Something went wrong when spawning fx " + fxToSpawn?.AssetName, this);
            return;
        }
        if (lifeTime > 0 && pooled != null)
        {
            MagicUtility.RunAfter(() => PoolManager.Release(pooled), lifeTime);
        }
    }
}
