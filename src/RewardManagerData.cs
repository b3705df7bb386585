/*
 * Configures reward drops: a list of RewardPossibility entries plus timing and ejection settings.
 * FillRewardPossibility keeps the entries whose spawner category, arena rule and optional tag
 * filter match a dead entity. OnValidate keeps each entry's ID unique, because IDs key the loot
 * pity records.
 */
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using MDS.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;


public class RewardManagerData : GameData
{
    public List<RewardPossibility> rewardPossibilities = new List<RewardPossibility>();
    /// <summary>
    /// Minimum and maximum seconds waited between consecutive drops of one entity.
    /// </summary>
    public Vector2 randomTimingBetweenDrops = new Vector2(0.1f, 0.5f);
    public AnimationCurve xEjectionCurve = AnimationCurve.Constant(0, 2, 1);
    public AnimationCurve yEjectionCurve = AnimationCurve.Constant(0, 2, 1);

    public EjectionData rewardEjectionData;
    public float upDistanceOnArenaDrop = 5;
    public float timeToTravelOnArenaDrop = 1.5f;
    public float totalRitualTime = 2;
    public bool disableGravityOnArenaDrop = true;
    public string animTriggerOnArenaDrop = "ArenaDrop";

    public bool disableGravityOnWorldDrop = true;
    public string animTriggerOnWorldDrop = "WorldDrop";

    /// <summary>
    /// Gives each entry a random non-negative ID while it holds -1, and rerolls any ID shared with
    /// another entry until no clash remains.
    /// </summary>
    private void OnValidate()
    {
        foreach (var item in rewardPossibilities)
        {
            bool generate = true;
            while (generate)
            {
                generate = false;

                if (item.ID == -1)
                    item.ID = UnityEngine.Random.Range(0, int.MaxValue);
                foreach (var item2 in rewardPossibilities)
                {
                    if (item2 == item)
                        continue;
                    if (item2.ID == item.ID)
                    {
                        generate = true;
                        item.ID = -1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the list first, then keeps matching entries in their configured order, which is also
    /// the order their drops are rolled and spawned.
    /// </summary>
    public void FillRewardPossibility(BasicObjectSpawner spawner, MagicCustomController deadEntity, ref List<RewardPossibility> posibilities)
    {
        posibilities.Clear();
        foreach (var possibility in rewardPossibilities)
        {
            if (!IsSpawnerValid(possibility, spawner))
                continue;
            if (!IsDeadEntityValid(possibility, deadEntity))
                continue;
            posibilities.Add(possibility);
        }
    }

    private bool IsSpawnerValid(RewardPossibility rewardPossibility, BasicObjectSpawner spawner)
    {
        bool goodSpawner = rewardPossibility.authorizedSpawnerCategories.Contains(spawner.category);

        bool isArena = spawner is GPEArenaSpawnEnnemies;
        // With acceptOnlyArenaSpawner set, only arena spawners pass. Otherwise non-arena spawners
        // always pass, and arena spawners pass only when acceptArenaSpawner is set.
        bool arenaCompatible = rewardPossibility.acceptOnlyArenaSpawner ? isArena : rewardPossibility.acceptArenaSpawner || !isArena;

        return goodSpawner && arenaCompatible;
    }
    private bool IsDeadEntityValid(RewardPossibility rewardPossibility, MagicCustomController deadEntity)
    {
        // With the filter off every entity passes; otherwise the entity must carry mandatoryTag.
        if (!rewardPossibility.filterByEnemyTag)
            return true;
        return deadEntity.controllerTags.Contains(rewardPossibility.mandatoryTag);
    }

    [Serializable]
    public class RewardPossibility
    {
        public bool acceptOnlyArenaSpawner;
        public bool acceptArenaSpawner;

        [Space]
        public bool filterByEnemyTag;

        [ControllerTags]
        public string mandatoryTag;

        /// <summary>
        /// ID must be unique by possibility
        /// </summary>
        public int ID = -1;

        public string groupName = "New Group";

        [Range(0, 1f)]
        public float baseChance = 0.05f;
        /// <summary>
        /// Maps the number of consecutive misses to a bonus added to baseChance. By default it
        /// rises linearly to 0.5 at 10 misses.
        /// </summary>
        public AnimationCurve increaseChanceByNoDropOccurences = AnimationCurve.Linear(0,0,10,0.5f);

        [Space]
        public RandomListContainer possiblesRewards = new RandomListContainer();

        [Space]
        public List<GameAction> toExecuteOnDrop = new List<GameAction>();

        [SpawnerCategories]
        public List<int> authorizedSpawnerCategories = new List<int>();
    }
}
