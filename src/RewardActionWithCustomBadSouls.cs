/*
 * Spawns the arena reward collectible from the shared reward settings, shifted by offset. It uses
 * the caller's position, or the boss's reward spawn point when one is set. It then replaces the
 * collectible's on-death action data with onReceiveGroup. Finally it runs each configured spawn
 * action with the collectible's damage receiver as the caller.
 */
using System;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using MDSPlatform;
using Sirenix.OdinInspector;
using UnityEngine;

public class RewardActionWithCustomBadSouls : GameAction
{
    public OnReceiveDamageActionGroup onReceiveGroup;

    public override void Action(MonoBehaviour actionCaller)
    {
        Vector3 spawnPos = actionCaller.transform.position;
        if (actionCaller is BossFightBehaviour bossBehaviour && bossBehaviour.rewardSpawnPosition)
        {
            spawnPos = bossBehaviour.rewardSpawnPosition.position;
        }

        // Item1 of the returned tuple is the spawned object. A null result skips both the
        // injection and the spawn actions.
        GameObject instance = PoolManager.InstantiateAtPos(SingletonSerializedScriptableObject<ArenaRewardSettings>.Instance.mainRewardCollectible,
            spawnPos + offset,
            Quaternion.identity).Item1;

        if (instance != null)
        {
            // inject onReceiveGroup
            DamageReceiver damageReceiver = instance.GetComponentInChildren<DamageReceiver>(true);
            if (damageReceiver != null)
            {
                // Each spawned reward carries this action's own group instead of the prefab's
                // default.
                damageReceiver.allToDoOnDeath.CurrentData = onReceiveGroup;
            }
            else
            {
                MagicDebug.DebugLogError("Damage receiver not found on reward arena collectible !", instance);
            }

            // apply other actions
            for (int i = 0; i < SingletonSerializedScriptableObject<ArenaRewardSettings>.Instance.gameActionsWhenSpawningReward.Length; i++)
            {
                // This loop runs even when no damage receiver was found, and then each action
                // receives null as its caller.
                SingletonSerializedScriptableObject<ArenaRewardSettings>.Instance.gameActionsWhenSpawningReward[i].Action(damageReceiver);
            }
        }
    }

    public Vector3 offset = Vector3.zero;
}
