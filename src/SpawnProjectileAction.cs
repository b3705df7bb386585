/*
 * Spawns a pooled projectile at the caller's position plus offset. If the projectile has a
 * FightCollider, that collider's damage is set from projDamages, evaluated for the caller's
 * controller.
 */
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// Spawns a pooled projectile at the caller, its fight collider dealing projDamages.
/// </summary>
public class SpawnProjectileAction : GameAction
{
    public MagicAsset projectile;
    public Vector3 offset = Vector3.zero;
    public HandleFloat projDamages = new HandleFloat(10f, "projDamages", typeof(SpawnProjectileAction));

    public override bool ShouldAutoGetMagicAssetsDependencies => true;

    public override void Action(MonoBehaviour actionCaller)
    {
        // The caller's transform is read directly, so actionCaller must not be null.
        GameObject instance = PoolManager.InstantiateAtPos(projectile, actionCaller.transform.position + offset, Quaternion.identity).Item1;
        if (instance == null)
        {
            MagicDebug.DebugLogError("Something went wrong when spawning projectile " + projectile?.AssetName, this);
            return;
        }
        // Includes inactive children; a projectile without a FightCollider keeps whatever damage
        // it already had.
        FightCollider fightCol = instance.GetComponentInChildren<FightCollider>(true);
        if (fightCol != null)
        {
            fightCol.CurrentDamage = projDamages.GetValue(GetController(actionCaller));
        }
    }
}
