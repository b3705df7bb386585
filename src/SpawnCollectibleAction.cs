/*
 * Spawns one or more pooled collectibles at the caller's position plus an offset and launches each
 * with the chosen ejection style. WORLD_DROP and ARENA_DROP take their ejection settings from the
 * RewardManager singleton's data, while BASIC_DROP uses this action's own ejection data and
 * direction. If an instance fails to spawn or lacks a PickableObjectBehavior, an error is logged
 * and the remaining spawns are skipped.
 */
using UnityEngine;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Helpers;

public class SpawnCollectibleAction : GameAction, IGameActionWithValue
{
    [System.Serializable]
    public enum EBehaviour
    {
        WORLD_DROP, ARENA_DROP, BASIC_DROP
    }

    public MagicAsset collectibleToSpawn;
    public EBehaviour spawnBehaviour;
    public Vector3 ejectionDirection = Vector3.up;
    public Vector3 spawnOffset = Vector3.zero;
    public int spawnNumber = 1;
    public EjectionData ejectionData;
    public bool randomDirection;
    public bool spawnWithSpace = false;

    /// <summary>
    /// Lets the collectible asset be gathered as a dependency so it can be loaded before spawning.
    /// </summary>
    public override bool ShouldAutoGetMagicAssetsDependencies => true;

    public override void Action(MonoBehaviour actionCaller)
    {
        Vector3 originalPosition = actionCaller.transform.position + spawnOffset;

        // Spacing shifts the start left by spawnNumber / 2 in integer division; for 3 items the
        // start moves by 1.
        if (spawnNumber > 1 && spawnWithSpace)
        {
            originalPosition.x -= spawnNumber / 2;
        }
        // Each loop instantiates at the current position, then moves right when spacing is on.
        for (int i = 0; i < spawnNumber; i++)
        {
            var instantiate = PoolManager.Instantiate(collectibleToSpawn, originalPosition);
            if (!instantiate.Item1)
            {
                MagicDebug.DebugLogError("Something went wrong when spawning " + collectibleToSpawn?.AssetName);
                // Returning here leaves any items already spawned in place and skips the rest.
                return;
            }
            
            var pickable = instantiate.Item1.GetComponentInChildren<PickableObjectBehavior>();
            if (!pickable)
            {
                MagicDebug.DebugLogError("There is no pickable object behavior on spawned asset: " + collectibleToSpawn?.AssetName);
                return;
            }

            // Any value outside the three cases leaves the spawned item where it appeared, without
            // ejection.
            switch (spawnBehaviour)
            {
                case EBehaviour.ARENA_DROP:
                    pickable.EjectFromArenaReward(
                        SingletonNoEdit<RewardManager>.singleton.data.disableGravityOnArenaDrop,
                        SingletonNoEdit<RewardManager>.singleton.data.animTriggerOnArenaDrop,
                        SingletonNoEdit<RewardManager>.singleton.data.upDistanceOnArenaDrop,   
                        SingletonNoEdit<RewardManager>.singleton.data.timeToTravelOnArenaDrop, 
                        SingletonNoEdit<RewardManager>.singleton.data.timeToTravelOnArenaDrop);
                    break;
                case EBehaviour.BASIC_DROP:
                    pickable.EjectPickableObjectInDir(ejectionData, ejectionDirection);
                    break;
                case EBehaviour.WORLD_DROP:
                    pickable.EjectFromLootManagerReward(
                        ejectionDirection,
                           SingletonNoEdit<RewardManager>.singleton.data.xEjectionCurve,
                           SingletonNoEdit<RewardManager>.singleton.data.yEjectionCurve,
                           SingletonNoEdit<RewardManager>.singleton.data.disableGravityOnWorldDrop,
                           SingletonNoEdit<RewardManager>.singleton.data.animTriggerOnWorldDrop);
                    break;
                default:
                    break;
            }

            if (spawnNumber > 1 && spawnWithSpace)
            {
                // Each step adds spawnNumber / 2 units; with 3 items and spacing, x offsets are
                // -1, 0 and 1, and with 4 items they are -2, 0, 2 and 4.
                originalPosition.x += spawnNumber / 2;
            }
        }
    }
    /// <summary>
    /// Formats the count for display: 3 gives "+3", while 0 gives "0" and -2 gives "-2".
    /// </summary>
    public string GetValueAsString()
    {
        return (spawnNumber > 0 ? "+" : "") + spawnNumber.ToString();
    }

}
