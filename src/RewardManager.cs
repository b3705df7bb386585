/*
 * Decides and spawns loot when an entity dies. TryToLootReward finds the BasicObjectSpawner that
 * produced the entity and asks RewardManagerData which reward possibilities apply. It then starts
 * a coroutine that rolls each possibility against a pity counter stored in lootChancesSave by
 * possibility ID. Each successful roll spawns one pooled pickable, ejects it left or right, and
 * waits a random delay before the next. Reward assets are queued for loading on every level
 * change, and the seeded generator is dropped on restart or return to hub.
 */
using DG.Tweening;
using Magic.Cameras;
using Magic.Core;
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using Magic.Generator.UI;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Sound;
using Magic.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class RewardManager : SingletonNoEdit<RewardManager>
{
    public RewardManagerData data;
    MDSRandom privateRandom;
    /// <summary>
    /// Builds the generator lazily from the instance ID, so a roll made after a reset still gets
    /// one. OnGameRunState sets the field to null to force a rebuild.
    /// </summary>
    MDSRandom Random
    {
        get
        {
            if (privateRandom == null)
                privateRandom = new MDSRandom(true, GetInstanceID());
            return privateRandom;
        }
    }

    [HideInInspector]
    public List<LootChanceSave> lootChancesSave = new List<LootChanceSave>();
    /// <summary>
    /// Possibilities matched for each dying entity. An entry is added in TryToLootReward and
    /// removed when that entity's coroutine finishes.
    /// </summary>
    Dictionary<MagicCustomController, List<RewardManagerData.RewardPossibility>> rewardPossibilities = new Dictionary<MagicCustomController, List<RewardManagerData.RewardPossibility>>();
    List<MagicAsset> bufferAssets = new List<MagicAsset>();
    List<RewardManagerData.RewardPossibility> bufferRewardPossibility = new List<RewardManagerData.RewardPossibility>();

    void Start()
    {
        DA_GameRunManager.singleton.RegisterOnGameRunState(OnGameRunState);
        DALevelManager.Instance.onChangeLevel += LoadRewards;
        privateRandom = new MDSRandom(true, GetInstanceID());
    }

    void OnDestroy()
    {
        DA_GameRunManager.singleton?.RegisterOnGameRunState(OnGameRunState, false);
        if(DALevelManager.Instance)
            DALevelManager.Instance.onChangeLevel -= LoadRewards;
    }

    /// <summary>
    /// Runs on each level change. It queues loading of every asset any reward possibility can
    /// yield, plus the arena main reward and all random arena rewards, each deferred through
    /// MagicSlicer.ExecuteWhenReady.
    /// </summary>
    void LoadRewards()
    {
        // Load basic rewards
        {
            foreach (RewardManagerData.RewardPossibility rewardPossibility in data.rewardPossibilities)
            {
                // A fresh list per possibility, because each deferred lambda captures its own list
                // and runs later.
                List<MagicAsset> toLoad = new List<MagicAsset>();
                rewardPossibility.possiblesRewards.randomL.FillAllAssets(ref toLoad);
                MagicSlicer.ExecuteWhenReady(() =>
                {
                    ResourceLoader.singleton.LoadMany(toLoad);
                });
            }
        }


        // Load reward for arena
        {
            List<MagicAsset> toLoadArena = new List<MagicAsset>();
            toLoadArena.Add(ArenaRewardSettings.Instance.mainRewardCollectible);

            foreach(var info in DA_ArenaRewardSettings.Instance.RandomRewardRepartition.Values)
            {
                toLoadArena.Add(info.assetRef);
            }

            MagicSlicer.ExecuteWhenReady(() =>
            {
                ResourceLoader.singleton.LoadMany(toLoadArena);
            });
        }
    }

    /// <summary>
    /// Entering Acts ensures a generator exists. Restart and BackToHub drop it, so the next run
    /// starts from a newly built one.
    /// </summary>
    public void OnGameRunState(GameRunManager.EGameRunState previousState, GameRunManager.EGameRunState newState)
    {
        if (newState == GameRunManager.EGameRunState.Acts)
        {
            if (privateRandom == null)
                privateRandom = new MDSRandom(true, GetInstanceID());
        }
        else if (newState == GameRunManager.EGameRunState.Restart ||
            newState == GameRunManager.EGameRunState.BackToHub)
        {
            this.privateRandom = null;
        }
    }
    #region loot system

    [System.Serializable]
    public class LootChanceSave
    {
        public int ID = -1;
        public int nbMissedLootOccurences;

        public LootChanceSave(int id, int nbMissed)
        {
            this.ID = id;
            this.nbMissedLootOccurences = nbMissed;
        }
    }

    public void TryToLootReward(MagicCustomController deadEntity)
    {
        // With no spawner anywhere up the Spawner chain, no possibility can be matched and the
        // entity drops nothing.
        BasicObjectSpawner spawner = GetSpawnerForController(deadEntity);
        if (spawner == null)
        {
            MagicDebug.DebugLogError("No spawner for this controller ! " + deadEntity.name, deadEntity);
            return;
        }

        this.bufferRewardPossibility.Clear();
        this.data.FillRewardPossibility(spawner, deadEntity, ref bufferRewardPossibility);
        this.rewardPossibilities.Add(deadEntity, this.bufferRewardPossibility);

        if (rewardPossibilities.Count == 0)
        {
            return;
        }

        // The player position is captured now, so drop sides depend on where the player stood at
        // the death, not at each delayed drop.
        StartCoroutine(LootReward(deadEntity, PlayerSpawner.GetFirstPlayer().controller.Transform.position));
    }

    IEnumerator LootReward(MagicCustomController deadEntity, Vector3 playerPosWhenDead)
    {
        int droppedReward = 0;

        List<RewardManagerData.RewardPossibility> possibilities = rewardPossibilities[deadEntity];
        List<RewardManagerData.RewardPossibility> rewardsToSpawn = null;
        foreach (RewardManagerData.RewardPossibility rewardPossibility in possibilities)
        {
            LootChanceSave save = GetOrCreateLootChanceSave(rewardPossibility.ID);
            // The chance grows with misses. Example with baseChance 0.05 and the default curve
            // from (0,0) to (10,0.5): after 4 misses the curve gives 0.2, so the roll must be at
            // most 0.25.
            float forcedChance = rewardPossibility.baseChance +
                rewardPossibility.increaseChanceByNoDropOccurences.Evaluate(save.nbMissedLootOccurences);

            if (Random.GetRandom(0f, 1f) <= forcedChance)
            {
                if (rewardsToSpawn == null)
                    rewardsToSpawn = new List<RewardManagerData.RewardPossibility>();
                rewardsToSpawn.Add(rewardPossibility);
                // A drop resets this possibility's counter and a miss increments it. The counters
                // persist across entities that share the same ID.
                save.nbMissedLootOccurences = 0;
                droppedReward++;
            }
            else
            {
                save.nbMissedLootOccurences++;
            }
        }

        if (rewardsToSpawn != null)
        {
            // Drops are numbered from 1 so LootReward alternates sides. The random wait between
            // randomTimingBetweenDrops.x and .y is skipped after the last drop.
            for (int i = 0; i < rewardsToSpawn.Count; i++)
            {
                LootReward(deadEntity, rewardsToSpawn[i], i + 1, playerPosWhenDead);
                if (i + 1 < rewardsToSpawn.Count)
                    yield return new WaitForSeconds(UnityEngine.Random.Range(data.randomTimingBetweenDrops.x, data.randomTimingBetweenDrops.y));
            }
        }

        rewardPossibilities.Remove(deadEntity);
    }

    /// <summary>
    /// Walks up the Spawner chain recursively. If a controller's Spawner has no BasicObjectSpawner
    /// behavior, that Spawner's own Spawner is checked next. It returns null once a controller has
    /// no Spawner.
    /// </summary>
    private BasicObjectSpawner GetSpawnerForController(MagicCustomController controller)
    {
        BasicObjectSpawner spawner = null;
        if (controller.Spawner != null && !controller.Spawner.TryGetSpecificBehavior(out spawner))
        {
            spawner = GetSpawnerForController(controller.Spawner);
        }

        return spawner;
    }

    /// <summary>
    /// Spawns one reward: it picks assets from the possibility's random list using the seeded
    /// generator and instantiates only the first, one unit above the dead entity. Any failed step
    /// logs an error and returns false before ejection and drop actions.
    /// </summary>
    bool LootReward(MagicCustomController deadEntity, RewardManagerData.RewardPossibility rewardPossibility, int lootNumber, Vector3 playerPos)
    {
        bufferAssets.Clear();
        rewardPossibility.possiblesRewards.randomL.GetAssetToSpawn(Random.GetSeededRandom(), bufferAssets);

        if (bufferAssets.Count == 0)
        {
            MagicDebug.DebugLogError("Can't get a reward for this random list " + rewardPossibility.possiblesRewards.randomL.name, rewardPossibility.possiblesRewards.randomL);
            return false;
        }

        var (rewardObject, _) = PoolManager.Instantiate(bufferAssets[0], deadEntity.transform.position + Vector3.up, null);
        if (rewardObject == null)
        {
            MagicDebug.DebugLogError("Problem when spawning reward ! " + bufferAssets[0]?.Asset.name + ".", bufferAssets[0]?.Asset);
            return false;
        }

        MagicCustomController rewardController = rewardObject.GetComponent<MagicCustomController>();

        if (rewardController == null)
        {
            MagicDebug.DebugLogError("There is no " + typeof(MagicCustomController) + " on reward prefab spawned ! " + rewardObject.name + ".", rewardObject);
            return false;
        }

        if (!rewardController.TryGetSpecificBehavior(out PickableObjectBehavior pickableObjectBehavior))
        {
            MagicDebug.DebugLogError("There is no " + typeof(PickableObjectBehavior) + " on spawned controller " + rewardController.name + ".", rewardController);
            return false;
        }

        // Odd-numbered drops fly toward the player's side and even ones away. Example: with the
        // entity at x=5 and the player at x=2, drops 1 and 3 go left and drop 2 goes right. Equal
        // x counts as the entity being on the right.
        Vector3 dir = Vector3.right;
        if(deadEntity.transform.position.x >= playerPos.x)
        {
            if (lootNumber % 2 == 0)
            {
                dir = Vector3.right;
            }
            else if (lootNumber % 2 == 1)
            {
                dir = Vector3.left;
            }
        }
        else
        {
            if (lootNumber % 2 == 0)
            {
                dir = Vector3.left;
            }
            else if (lootNumber % 2 == 1)
            {
                dir = Vector3.right;
            }
        }

        pickableObjectBehavior.EjectFromLootManagerReward(dir, data.xEjectionCurve, data.yEjectionCurve, 
            data.disableGravityOnWorldDrop, data.animTriggerOnWorldDrop);

        // The drop actions run only after a reward was spawned and ejected.
        rewardPossibility.toExecuteOnDrop?.Execute(deadEntity, null);

        return true;
    }

    /// <summary>
    /// Linear search by ID. An unknown ID gets a new record with zero misses, appended to
    /// lootChancesSave.
    /// </summary>
    LootChanceSave GetOrCreateLootChanceSave(int id)
    {
        foreach (var item in lootChancesSave)
        {
            if (item.ID == id)
                return item;
        }

        LootChanceSave newSave = new LootChanceSave(id, 0);
        lootChancesSave.Add(newSave);
        return newSave;
    }
    #endregion
}
