/*
 * Plans money for each world and drops it from enemies. OnNewWorldLoaded uses a seeded generator
 * to pick a world total, split it over a random set of allowed sublevels, and possibly add one
 * luck-paid bonus. That plan stays in subLevelWithMoneys until the next world. OnSubLevelLoaded
 * splits the current sublevel's share into stacks on random enemy spawners, tracked in
 * allMoneyControllers. It then hooks each spawner's spawn and the enemy's death, and on death
 * drops coin prefabs or a larger GPE pickup worth the assigned amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine.Utility;
using Magic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.RoomEditor;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Unity adds a LootManager to the same GameObject, though the code reaches the loot manager
/// through LootManager.singleton.
/// </summary>
[RequireComponent(typeof(LootManager))]
public class MoneyManager : MonoBehaviour
{
    public MoneyManagerData data;

    /// <summary>
    /// Rooms and spawners already given money in this sublevel. Both lists are passed back to
    /// GetRandomEnemySpawner on every pick and grow in CreateDataForSpawner.
    /// </summary>
    private List<RoomData> concernedRooms = new List<RoomData>();
    private List<BasicObjectSpawner> allSelectedSpawners = new List<BasicObjectSpawner>();
    /// <summary>
    /// One entry per spawner holding money for the current sublevel; cleared on every world and
    /// sublevel load.
    /// </summary>
    private List<ControllerWithMoney> allMoneyControllers = new List<ControllerWithMoney>();
    private List<MoneyManagerData.MoneyGPE> possibleGPEs = new List<MoneyManagerData.MoneyGPE>();
    /// <summary>
    /// The per-world plan of which sublevel indices hold money and how much. Only OnNewWorldLoaded
    /// rebuilds it, so it persists across sublevel loads.
    /// </summary>
    private List<SubLevelWithMoney> subLevelWithMoneys = new List<SubLevelWithMoney>();
    /// <summary>
    /// Scratch collections kept as fields and cleared before each use rather than allocated per
    /// call.
    /// </summary>
    private List<MoneyManagerData.BonusMoney> bonusMoneyPossibilitiesBuffer = new List<MoneyManagerData.BonusMoney>();
    private List<int> excludedSubLevelIndicesBuffer = new List<int>();
    private HashSet<int> choosedSubLevelsBuffer = new HashSet<int>();
    
    /// <summary>
    /// Links one enemy spawner to the base and bonus money its enemy drops. spawnedController is
    /// filled once the enemy exists and is the key used to match its death.
    /// </summary>
    public class ControllerWithMoney
    {
        public RoomData room;
        public int moneyAmount;
        public int bonusMoney;
        public BasicObjectSpawner spawner;
        public MagicCustomController spawnedController;

        public ControllerWithMoney(BasicObjectSpawner spawner, RoomData room, int moneyToGive, int bonusMoney)
        {
            this.spawner = spawner;
            this.moneyAmount = moneyToGive;
            this.room = room;
            this.bonusMoney = bonusMoney;
        }
    }
    
    /// <summary>
    /// Money planned for one sublevel: money is split into at most nbEnemies stacks of at least
    /// minStack each, while bonusMoney is dropped whole by one enemy.
    /// </summary>
    [Serializable]
    public class SubLevelWithMoney
    {
        public int subLevelIndex;
        public int money;
        public int nbEnemies;
        public int minStack;
        //Parrallèle money et nbEnemies, bonusmoney va directement dans un spawner
        public int bonusMoney;

        public SubLevelWithMoney(int subLevelIndex, int money, int nbEnemies, int minStack)
        {
            this.subLevelIndex = subLevelIndex;
            this.money = money;
            this.nbEnemies = nbEnemies;
            this.minStack = minStack;
            this.bonusMoney = 0;
        }
    }
    
    /// <summary>
    /// Rebuilt from the instance ID on every new world and used for every draw in this class except
    /// coin ejection directions, which use UnityEngine.Random.
    /// </summary>
    private CYVATRARandom random;
    
    /// <summary>
    /// Defers loading of every GPE prefab and the coin prefab until MagicSlicer reports ready.
    /// </summary>
    private void Awake()
    {
        MagicSlicer.ExecuteWhenReady(LoadMoneyGPEs);
    }
    
    private void LoadMoneyGPEs()
    {
        foreach (MoneyManagerData.MoneyGPE gpe in data.differentMoneyGPEs)
        {
            ResourceLoader.singleton.LoadSingle(gpe.prefabToLoad);
        }
        
        ResourceLoader.singleton.LoadSingle(data.uniqueMoneyPrefab);
    }

    /// <summary>
    /// Resets all state and builds the plan only when the world starts at sublevel 0 and has a
    /// MoneyPerWorld entry. Otherwise the plan stays empty and no sublevel of this world gets
    /// money.
    /// </summary>
    public void OnNewWorldLoaded()
    {
        MagicSlicer.ExecuteWhenReady(LoadMoneyGPEs);

        subLevelWithMoneys.Clear();
        allMoneyControllers.Clear();
        allSelectedSpawners.Clear();
        concernedRooms.Clear();

        random = new CYVATRARandom(true, GetInstanceID());

        if (DALevelManager.singleton.CurrentSubLevel == 0 && IsThereMoneyDataForCurrentWorld())
        {
            ChooseWhichSubLevelWillHaveMoney();
            SpawnMoneyForSubLevel();
        }
    }

    /// <summary>
    /// Keeps the world plan and clears only per-sublevel spawner state before placing this
    /// sublevel's money, so it relies on OnNewWorldLoaded having built the plan.
    /// </summary>
    public void OnSubLevelLoaded()
    {
        ResourceLoader.singleton.LoadSingle(data.uniqueMoneyPrefab);
        
        allMoneyControllers.Clear();
        allSelectedSpawners.Clear();
        concernedRooms.Clear();
        
        SpawnMoneyForSubLevel();
    }
    
    /// <summary>
    /// Returns the GPE with the highest moneyValue not above amount, or null if every GPE is worth
    /// more; with GPEs of 10, 25 and 50 and amount 30 it returns the 25 one.
    /// </summary>
    public MoneyManagerData.MoneyGPE GetGPEForAmount(int amount)
    {
        MoneyManagerData.MoneyGPE gpeToReturn = null;
        foreach (MoneyManagerData.MoneyGPE gpe in data.differentMoneyGPEs)
        {
            if (gpeToReturn == null || gpe.moneyValue > gpeToReturn.moneyValue)
            {
                if (amount >= gpe.moneyValue)
                {
                    gpeToReturn = gpe;
                }
            }
        }
        return gpeToReturn;
    }

    /// <summary>
    /// With maxSubLevelChoosed 3, minSubLevelChoosed 1 and one excluded sublevel, maxSubLevel
    /// becomes 2 and the count comes from GetRandomInt(1, 2). When min is not below max, max is
    /// used directly.
    /// </summary>
    private void ChooseWhichSubLevelWillHaveMoney()
    {
        MoneyManagerData.MoneyPerWorld worldMoney = data.GetMoneyPerWorldData(DALevelManager.singleton.GetCurrentLevelDepth());
        
        excludedSubLevelIndicesBuffer.Clear();
        // Sublevels whose possible chunks include any excluded chunk are avoided both for base
        // money and for the bonus.
        GetExcludedIndexes(worldMoney.excludesChunks, ref excludedSubLevelIndicesBuffer);

        int minSubLevel = worldMoney.minSubLevelChoosed;
        int maxSubLevel = Mathf.Min(worldMoney.maxSubLevelChoosed, worldMoney.maxSubLevelChoosed - excludedSubLevelIndicesBuffer.Count);

        int nbSubLevelToChoose = minSubLevel < maxSubLevel ? random.GetRandomInt(minSubLevel, maxSubLevel) : maxSubLevel;
        nbSubLevelToChoose = Mathf.Clamp(nbSubLevelToChoose, 0, maxSubLevel);
        
        FillSubLevelWithMoneysForWorld(worldMoney, nbSubLevelToChoose, excludedSubLevelIndicesBuffer);
        AddSubLevelWithBonusMoneyIfPossible(excludedSubLevelIndicesBuffer);
    }

    private void GetExcludedIndexes(List<LevelChunkData> excludesChunks, ref List<int> excludedIndexes)
    {
        for (int i = 0; i < DALevelManager.singleton.NbSubLevel; i++)
        {
            if (DALevelManager.singleton.GetPossibleChunksForCurrentLevelSubLevel(i).ContainsOneOf(excludesChunks))
            {
                excludedIndexes.Add(i);
            }
        }
    }

    /// <summary>
    /// Draws a world total from moneyPerWorld and hands it out until maxSubLevels entries exist or
    /// nothing is left. Each share is the remaining total over the sublevels still to fill, widened
    /// by randomOffsetMoneyPerSubLevel. Example with 25, 3 sublevels, zero offsets and
    /// minMoneyStackValue 5: 25/3 gives 8, 17/2 gives 8, and the last sublevel takes the remaining
    /// 9.
    /// </summary>
    private void FillSubLevelWithMoneysForWorld(MoneyManagerData.MoneyPerWorld worldMoney, int maxSubLevels, List<int> excludedIndices)
    {
        subLevelWithMoneys.Clear();
        
        int moneyToChoose = random.GetRandomInt((int)worldMoney.moneyPerWorld.x, (int)worldMoney.moneyPerWorld.y);
        
        choosedSubLevelsBuffer.Clear();

        while (subLevelWithMoneys.Count < maxSubLevels && moneyToChoose > 0)
        {
            //On veut bien du très grand random
            int randomSubLevelIndex = GetRandomSubLevelIndex(choosedSubLevelsBuffer, excludedIndices) ;
            choosedSubLevelsBuffer.Add(randomSubLevelIndex);
            
            int nbSubLevelsRemaining = maxSubLevels - subLevelWithMoneys.Count;

            // nbSubLevelsRemaining is at least 1 inside the loop, so the division is never by
            // zero.
            int moneyPerSubLevelMin = Mathf.CeilToInt(moneyToChoose / nbSubLevelsRemaining) - (int)worldMoney.randomOffsetMoneyPerSubLevel.x;
            int moneyPerSubLevelMax = Mathf.CeilToInt(moneyToChoose / nbSubLevelsRemaining) + (int)worldMoney.randomOffsetMoneyPerSubLevel.y;
            
            int moneyInSubLevel = moneyPerSubLevelMin >= moneyPerSubLevelMax ? moneyPerSubLevelMax : random.GetRandomInt(moneyPerSubLevelMin, moneyPerSubLevelMax);
            // Raising to minMoneyStackValue can exceed what is left; the next check caps it back
            // to the remainder.
            if (moneyInSubLevel < worldMoney.minMoneyStackValue)
            {
                moneyInSubLevel = worldMoney.minMoneyStackValue;
            }

            // && binds tighter than ||: cap to the remainder when the share overshoots, and on the
            // last sublevel pour in whatever remains.
            if (moneyInSubLevel > moneyToChoose || nbSubLevelsRemaining == 1 && moneyInSubLevel < moneyToChoose)
            {
                moneyInSubLevel = moneyToChoose;
            }

            // Each pass adds its own enemy count, so a merged sublevel accumulates both money and
            // enemies.
            int nbEnemies = random.GetRandomInt((int)worldMoney.nbEnemiesPerSubLevel.x, (int)worldMoney.nbEnemiesPerSubLevel.y);

            SubLevelWithMoney existingSubLevel = GetSubLevelWithMoney(randomSubLevelIndex);
            if (existingSubLevel == null)
            {
                existingSubLevel = new SubLevelWithMoney(randomSubLevelIndex, moneyInSubLevel, nbEnemies, worldMoney.minMoneyStackValue);
                subLevelWithMoneys.Add(existingSubLevel);
            }
            else
            {
                existingSubLevel.money += moneyInSubLevel;
                existingSubLevel.nbEnemies += nbEnemies;    
            }

            moneyToChoose -= moneyInSubLevel;
        }
    }

    /// <summary>
    /// Adds at most one bonus per world. If the luck roll passes and some options are affordable,
    /// one is drawn, its luckPrice is spent, and its value is set on a random non-excluded
    /// sublevel, which may already hold base money. A sublevel without base money gets a new entry
    /// with zero money and minStack.
    /// </summary>
    private void AddSubLevelWithBonusMoneyIfPossible(List<int> excludedIndices)
    {
        bonusMoneyPossibilitiesBuffer.Clear();
        CheckAndGetBonusMoneyPossibilities(ref bonusMoneyPossibilitiesBuffer);
        
        if ((bonusMoneyPossibilitiesBuffer == null) || (bonusMoneyPossibilitiesBuffer.Count == 0) )
        {
            return;
        }
                    
        MoneyManagerData.BonusMoney randomBonusMoney = bonusMoneyPossibilitiesBuffer[random.GetRandomInt(0, bonusMoneyPossibilitiesBuffer.Count-1)];
            
        LootManager.singleton.LuckManager.ConsumeLuck(randomBonusMoney.luckPrice);
            
        int subLevelIndex = GetRandomSubLevelIndex(null, excludedIndices);
        SubLevelWithMoney uniqueSubLevelBonusMoney = GetSubLevelWithMoney(subLevelIndex);
        if (uniqueSubLevelBonusMoney == null)
        {
            uniqueSubLevelBonusMoney = new SubLevelWithMoney(subLevelIndex, 0, 0, 0);
            subLevelWithMoneys.Add(uniqueSubLevelBonusMoney);
        }

        uniqueSubLevelBonusMoney.bonusMoney = randomBonusMoney.moneyBonusValue;
    }

    /// <summary>
    /// Draws indices until one is in neither collection, where null means no restriction. After 100
    /// draws the current index is accepted regardless, so the loop ends even when every index is
    /// ruled out.
    /// </summary>
    private int GetRandomSubLevelIndex(HashSet<int> notInList, List<int> excludedIndexes)
    {
        bool foundOne = false;        
        int resulIndex = 0;
        int count = 0;
        while (!foundOne)
        {
            resulIndex =  random.GetRandomInt(0 , DALevelManager.singleton.NbSubLevel - 1);
            if ((count >= 100) || ((notInList == null || !notInList.Contains(resulIndex)) 
                               && (excludedIndexes == null || !excludedIndexes.Contains(resulIndex))))
            {
                foundOne = true;
            }
            count++;
        }

        return resulIndex;
    }

    /// <summary>
    /// Does nothing for sublevels outside the plan. Base money is split first, then the bonus goes
    /// to one more random spawner, and only afterwards are the chosen spawners hooked.
    /// </summary>
    private void SpawnMoneyForSubLevel()
    {
        SubLevelWithMoney subLevelWithMoney = GetSubLevelWithMoney(DALevelManager.singleton.CurrentSubLevel);
        if (subLevelWithMoney == null)
        {
            return;
        }

        ChooseRandomSpawnersForBaseMoney(subLevelWithMoney);
        ChooseRandomSpawnerForMoney(subLevelWithMoney.bonusMoney, true);
        
        DebugLogSelectedSpawners();

        RegisterOnSpawners(allMoneyControllers);
    }

    private SubLevelWithMoney GetSubLevelWithMoney(int subLevelIndex)
    {
        foreach (SubLevelWithMoney subLevelWithMoney in subLevelWithMoneys)
        {
            if (subLevelWithMoney.subLevelIndex == subLevelIndex)
            {
                return subLevelWithMoney;
            }
        }

        return null;
    }

    /// <summary>
    /// Each stack but the last is drawn between minStack and the amount that still leaves minStack
    /// for every later stack, and the last stack takes the rest. Example with 20 money, 3 enemies
    /// and minStack 5: GetRandomInt(5, 10) gives say 7, then GetRandomInt(5, 8) on 13 gives say 6,
    /// and the last gets 7.
    /// </summary>
    private void ChooseRandomSpawnersForBaseMoney(SubLevelWithMoney subLevelMoney)
    {
        int randomMoneyRepartition = subLevelMoney.money;
        for (int i = subLevelMoney.nbEnemies; (randomMoneyRepartition > 0) && (i > 0); i--)
        {
            int maxPossibilitiesRandom = randomMoneyRepartition - ((i - 1) * subLevelMoney.minStack);
            int moneyForThisController = i > 1 ? 
                (subLevelMoney.minStack >= maxPossibilitiesRandom ? subLevelMoney.minStack : random.GetRandomInt(subLevelMoney.minStack, maxPossibilitiesRandom)) : randomMoneyRepartition;

            moneyForThisController = Mathf.Min(moneyForThisController, randomMoneyRepartition);
            ChooseRandomSpawnerForMoney(moneyForThisController, false);
            randomMoneyRepartition -= moneyForThisController;
        }
    }
    
    /// <summary>
    /// Zero amounts, such as a sublevel without bonus, place nothing. If no spawner comes back the
    /// amount is not placed; if the spawner already has an entry, the amount is added to its base
    /// or bonus field.
    /// </summary>
    private void ChooseRandomSpawnerForMoney(int moneyAmount,  bool isBonusMoney)
    {        
        if (moneyAmount == 0)
        {
            return;
        }

        BasicObjectSpawner randomSelectedEnemySpawner = LootManager.singleton.GetRandomEnemySpawner(false, allSelectedSpawners, concernedRooms);
        if (randomSelectedEnemySpawner)
        {
            ControllerWithMoney existingData = GetDataForSpawnerInList(allMoneyControllers, randomSelectedEnemySpawner);
            if (existingData == null)
            {
                ControllerWithMoney newData = CreateDataForSpawner(randomSelectedEnemySpawner, moneyAmount, isBonusMoney);
                allMoneyControllers.Add(newData);
            }
            else
            {
                if (isBonusMoney)
                {
                    existingData.bonusMoney += moneyAmount;
                }
                else
                {
                    existingData.moneyAmount += moneyAmount;
                }
            }
        }
    }

    /// <summary>
    /// Fills the list only when a 0..1 draw is at or under the chance curve at current luck; with
    /// the default curve, luck 25 gives 0.45. Options whose luckPrice exceeds current luck are left
    /// out.
    /// </summary>
    private void CheckAndGetBonusMoneyPossibilities(ref List<MoneyManagerData.BonusMoney> selectableBonusMoneyDatas)
    {
        // This local shadows the random field, hence this.random.
        float random = this.random.GetRandom(0, 1f);
        float chanceToHaveBonusMoney = data.chanceToHaveBonusMoney.Evaluate(LootManager.singleton.LuckManager.CurrentLuckValue);
        if (random > chanceToHaveBonusMoney)
        {
            return;
        }

        foreach (MoneyManagerData.BonusMoney bonusMoney in data.bonusMoneyPossibilities)
        {
            if (LootManager.singleton.LuckManager.CurrentLuckValue >= bonusMoney.luckPrice)
            {
                selectableBonusMoneyDatas.Add(bonusMoney);
            }
        }
    }

    private void RegisterOnSpawners(List<ControllerWithMoney> controllersWithMoney)
    {
        foreach (ControllerWithMoney controllerWithMoney in controllersWithMoney)
        {
            if (controllerWithMoney.spawner.SpawnedObj.Count == 0)
            {
                controllerWithMoney.spawner.ToDoOnSpawnedOnce += OnSpawnerSpawn;
            }
            else if (controllerWithMoney.spawner.SpawnedObj.Count == 1)
            {
                controllerWithMoney.spawnedController = controllerWithMoney.spawner.SpawnedObj[0].gameObject.GetComponentInChildren<MagicCustomController>();  
                RegisterOnDeathForEnemySpawned(controllerWithMoney.spawner.SpawnedObj[0].gameObject);
            }
            else
            {
                MagicDebug.DebugLogError($"[LOOT] A spawner spawn more than 2 enemies. Don't really know how to distribute money", controllerWithMoney.spawner);
            }
        }
    }
    
    /// <summary>
    /// Runs when a pending spawner spawns. It stores the enemy's controller so OnEnemyDeath can
    /// find this entry, then hooks the enemy's death.
    /// </summary>
    private void OnSpawnerSpawn(BasicObjectSpawner spawner, GameObject spawnedObj)
    {
        ControllerWithMoney controllerWithMoney = GetDataForSpawnerInList(allMoneyControllers, spawner);
        if (controllerWithMoney == null)
        {
            MagicDebug.DebugLogError("[LOOT]Something went wrong.", null);
            return;
        }

        controllerWithMoney.spawnedController = spawnedObj.GetComponentInChildren<MagicCustomController>();

        RegisterOnDeathForEnemySpawned(spawnedObj);
    }

    /// <summary>
    /// A missing MagicCustomController or DeathManager is logged and that enemy drops nothing.
    /// </summary>
    private void RegisterOnDeathForEnemySpawned(GameObject spawnedObj)
    {
        MagicCustomController magicController = spawnedObj?.GetComponentInChildren<MagicCustomController>();
        if (magicController == null)
        {
            MagicDebug.DebugLogError("[LOOT]There is no MagicCustomController on spawned obj !", spawnedObj);
            return;
        }

        DeathManager spawnedDeathManager = null;
        magicController.TryGetSpecificBehavior(ref spawnedDeathManager);
        if (spawnedDeathManager == null)
        {
            MagicDebug.DebugLogError("[LOOT]There is no DeathManager on spawned obj !", spawnedObj);
            return;
        }

        spawnedDeathManager.OnDeath += OnEnemyDeath;
    }

    /// <summary>
    /// Unsubscribes first so each hooked death pays out once. The entry is found by controller, so
    /// deaths of enemies without one are ignored; base money drops before bonus money.
    /// </summary>
    private void OnEnemyDeath(DeathManager deathManager)
    {
        deathManager.OnDeath -= OnEnemyDeath;

        ControllerWithMoney controllerWithMoney = GetDataForControllerInList(allMoneyControllers, deathManager.controller);
        if (controllerWithMoney == null)
        {
            return;
        }
        data.onEnemyMoneyDeathActions?.Execute(controllerWithMoney.spawnedController);
        GiveBasicMoney(controllerWithMoney);
        GiveBonusMoney(controllerWithMoney);
    }

    /// <summary>
    /// Chooses between one large GPE plus coins for the remainder and plain coins only. The curve
    /// is sampled at the amount, so with the default curve 25 money gives a 0.4 chance of a GPE.
    /// </summary>
    private void GiveBasicMoney(ControllerWithMoney controller)
    {
        if (controller.moneyAmount == 0)
        {
            return;
        }

        float random = this.random.GetRandom(0, 1f);
        //To make sure to have a bit more GPE if we have a particular amount (bigger)
        float chanceToHaveGPE = data.chanceToHaveMoneyGPEDependingOnValue.Evaluate(controller.moneyAmount);

        if (random <= chanceToHaveGPE)
        {
            SpawnGPEMoneyAndLeftMoney(controller.spawnedController, controller.moneyAmount, true);
        }
        else
        {
            SpawnStandardMoneyLoot(controller.spawnedController, controller.moneyAmount);
        }
    }

    /// <summary>
    /// Bonus money always goes through the largest fitting GPE, with coins for any remainder.
    /// </summary>
    private void GiveBonusMoney(ControllerWithMoney controller)
    {
        if (controller.bonusMoney == 0)
        {
            return;
        }

        SpawnGPEMoneyAndLeftMoney(controller.spawnedController, controller.bonusMoney, true);
    }

    /// <summary>
    /// Spawns one coin per unit of amount above the enemy, ejected in a random direction with a
    /// non-negative vertical part. A coin without a controller stops the whole loop, while one
    /// without a pickable behaviour is skipped.
    /// </summary>
    private void SpawnStandardMoneyLoot(MagicCustomController controller, int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            Vector3 pos = controller.transform.position + Vector3.up;
            
            MagicCustomController spawnedController = PoolManager.InstantiateAtPos(data.uniqueMoneyPrefab, pos, Quaternion.identity, null).Item1.GetComponent<MagicCustomController>();
            if (spawnedController == null)
            {
                MagicDebug.DebugLogError("[LOOT]There is no magic custom controller on spawned GPE !", spawnedController);
                return;
            }

            PickableObjectBehavior pickableObject = null;
            spawnedController.TryGetSpecificBehavior(ref pickableObject);
            if (pickableObject == null)
            {
                MagicDebug.DebugLogError("[LOOT]There is no pickable object component on spawned GPE !", spawnedController);
                continue;
            }
            
            Vector3 upDir = new Vector3 (UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(0f, 1f), 0);
            pickableObject.EjectPickableObjectInDir(data.ejectionOnMoneyGPESpawnedData, upDir.normalized);
        }
    }

    /// <summary>
    /// Keeps GPEs worth at most amount and takes the highest, or a random one when
    /// spawnHigherPossibility is false. It ejects that GPE horizontally away from the first player
    /// and spawns the rest as coins. Example with GPEs of 10 and 25 and amount 37: the 25 GPE plus
    /// 12 coins. If no GPE fits, nothing is spawned, coins included.
    /// </summary>
    private void SpawnGPEMoneyAndLeftMoney(MagicCustomController spawnedController, int amount, bool spawnHigherPossibility)
    {
        if (spawnedController == null)
        {
            MagicDebug.DebugLogError("Something went wrong for the spawned controller... Abort money loot.", this);
            return;
        }

        possibleGPEs.Clear();
        foreach (MoneyManagerData.MoneyGPE moneyGPE in data.differentMoneyGPEs)
        {
            if (moneyGPE.moneyValue <= amount)
            {
                possibleGPEs.Add(moneyGPE);
            }
        }

        MoneyManagerData.MoneyGPE moneyGPEToSpawn = null;

        if (spawnHigherPossibility)
        {
            foreach (MoneyManagerData.MoneyGPE moneyGpe in possibleGPEs)
            {
                if (moneyGPEToSpawn == null || moneyGpe.moneyValue > moneyGPEToSpawn.moneyValue)
                {
                    moneyGPEToSpawn = moneyGpe;
                }
            }
        }
        else
        {
            int randomMoneyGPEIndex = random.GetRandomInt(0, possibleGPEs.Count - 1);
            moneyGPEToSpawn = possibleGPEs[randomMoneyGPEIndex];
        }

        if (moneyGPEToSpawn == null)
        {
            MagicDebug.DebugLogError($"There is no GPE we can spawn for money amount: {amount}. Abort.", this);
            return;
        }
        
        Vector3 pos = spawnedController.transform.position + Vector3.up;
        
        BasicPickableBehavior basicPickableBehavior = PoolManager.InstantiateWithOffset(moneyGPEToSpawn.prefabToLoad, pos, Quaternion.identity, null).Item1.GetComponentInChildren<BasicPickableBehavior>();
        MagicCustomController player = PlayerSpawner.GetFirstPlayer()?.controller;
        Vector3 dir = spawnedController.transform.position.x >= player.transform.position.x ? Vector3.right : Vector3.left;
        basicPickableBehavior.EjectFromLootManagerReward(dir, RewardManager.singleton.data.xEjectionCurve,
            RewardManager.singleton.data.yEjectionCurve,
            RewardManager.singleton.data.disableGravityOnWorldDrop, RewardManager.singleton.data.animTriggerOnWorldDrop);

        int leftMoney = amount - moneyGPEToSpawn.moneyValue;
        if (leftMoney > 0)
        {
            SpawnStandardMoneyLoot(spawnedController, leftMoney);
        }
        
    }

    /// <summary>
    /// A world without a MoneyPerWorld entry logs an error and gets no money plan.
    /// </summary>
    private bool IsThereMoneyDataForCurrentWorld()
    {
        int currentWorldLevelIndex = DALevelManager.singleton.GetCurrentLevelDepth();
        if (data.GetMoneyPerWorldData(currentWorldLevelIndex) == null)
        {
            MagicDebug.DebugLogError($"[LOOT]No money data found for world with index {currentWorldLevelIndex}", data);
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Puts money into the base or bonus field depending on isBonus. It records the spawner and its
    /// room, taken from the RoomChangeDetector on the spawner's controller, so later picks receive
    /// them.
    /// </summary>
    private ControllerWithMoney CreateDataForSpawner(BasicObjectSpawner spawner, int money, bool isBonus)
    {
        RoomChangeDetector roomChangeDetector = null;
        if (spawner)
        {
            spawner.controller.TryGetSpecificBehavior(ref roomChangeDetector);
            
            ControllerWithMoney newControllerWithMoney = new ControllerWithMoney(spawner, roomChangeDetector.myRoom, isBonus ? 0 : money, isBonus ? money : 0);
            allSelectedSpawners.Add(spawner);
            concernedRooms.Add(roomChangeDetector.myRoom);
            return newControllerWithMoney;
        }
        
        return null;
    }
    
    private ControllerWithMoney GetDataForControllerInList(List<ControllerWithMoney> controllersWithMoney, MagicCustomController controller)
    {
        foreach (ControllerWithMoney controllerWithMoney in controllersWithMoney)
        {
            if (controllerWithMoney.spawnedController == controller)
            {
                return controllerWithMoney;
            }
        }
                        
        return null;
    }

    private ControllerWithMoney GetDataForSpawnerInList(List<ControllerWithMoney> controllersWithMoney, BasicObjectSpawner spawner)
    {
        foreach (ControllerWithMoney controllerWithMoney in controllersWithMoney)
        {
            if (controllerWithMoney.spawner == spawner)
            {
                return controllerWithMoney;
            }
        }
                        
        return null;
    }

    /// <summary>
    /// In the editor, draws a sphere at each spawner given money while this object is selected.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        foreach (var controller in allMoneyControllers)
        {
            UnityEngine.Gizmos.DrawSphere(controller.spawner.transform.position, 0.5f);
        }
    }

    private void DebugLogSelectedSpawners()
    {
    }
}
