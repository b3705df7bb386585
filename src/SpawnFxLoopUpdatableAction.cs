/*
 * StartAction spawns the effect at the target and returns its PooledObject as the state.
 * UpdateAction moves the effect to follow the target, and StopAction releases it to the pool.
 */
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// Keeps a pooled effect on the object it runs for (see GetParam) while it runs, then releases it.
/// </summary>
public class SpawnFxLoopUpdatableAction : UpdatableGameAction
{
    public MagicAsset fxToSpawn;
    public Vector3 offset = Vector3.zero;

    public override bool ShouldAutoGetMagicAssetsDependencies => true;

    protected override object StartAction(object param)
    {
        // A parameter that is not a live Component spawns nothing; the null state then makes the
        // update and the stop do nothing.
        if (!(param is Component target) || !target)
        {
            return null;
        }
        (GameObject fx, PooledObject pooled) = PoolManager.InstantiateAtPos(fxToSpawn, target.transform.position + offset, Quaternion.identity);
        if (fx == null)
        {
            MagicDebug.DebugLogError("Something went wrong when spawning fx " + fxToSpawn?.AssetName, this);
            return null;
        }
        return pooled;
    }

    protected override void UpdateAction(object param, object state)
    {
        // Stops following once either the effect or the target has been destroyed; the effect then
        // stays where it was.
        if (state is PooledObject pooled && pooled && param is Component target && target)
        {
            pooled.transform.position = target.transform.position + offset;
        }
    }

    protected override void StopAction(object param, object state)
    {
        // An effect destroyed elsewhere is not released.
        if (state is PooledObject pooled && pooled)
        {
            PoolManager.Release(pooled);
        }
    }
}
