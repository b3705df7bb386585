/*
 * Decides the level of a dropped weapon from per-world probability tables and picks random enemy
 * spawners for the level that is loaded. A weapon's level comes from a roll seeded by the run's
 * initial seed, the current depth and the weapon id, with a possible one-level bonus. The list of
 * spawners and the random generator used to pick among them are rebuilt in OnLevelLoaded. One of
 * the two transition methods must run first so that OnLevelLoaded is hooked to the level manager's
 * all-rooms-loaded event. Until OnLevelLoaded has run, `random` is unset and the spawner list is
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using Magic;
using Magic.Helpers;
using Magic.RoomEditor;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = System.Random;

[RequireComponent(typeof(MoneyManager))]
[RequireComponent(typeof(LuckManager))]
public class LootManager : SingletonNoEdit<LootManager>
{
    public MoneyManager MoneyManager { get; private set; }
    public LuckManager LuckManager { get; private set; }
    
    public LootManagerData data;

    public IReadOnlyList<BasicObjectSpawner> CurrentLevelEnemySpawners => currentLevelEnemySpawners;
    
    private MDSRandom random;
    
    private List<BasicObjectSpawner> currentLevelEnemySpawners = new List<BasicObjectSpawner>();
    
    private bool newWorldLoaded;

    /// <summary>
    /// Uses the entry whose worldLevelIndex matches the current depth and gives 0 if there is no
    /// such entry or its list is empty. Each level owns a slice of [0,1) in list order, and the
    /// slice that holds the roll wins. For example, levels 1, 2 and 3 with probabilities 0.5, 0.3
    /// and 0.2 span [0,0.5), [0.5,0.8) and [0.8,1), so a roll of 0.6 picks level 2. A roll past the
    /// sum of all probabilities matches no slice and leaves 0.
    /// </summary>
    public int GetLevelOfDroppedWeapon(int id, MagicCustomController controller)
    {
        int worldId = DALevelManager.singleton.GetCurrentLevelDepth();
        
        var levelProba = data.naturalWeaponUpgrade.FirstOrDefault(naw => naw.worldLevelIndex == worldId);
        int level = 0;
        if (levelProba != null && levelProba.weaponProbabilityByLevel.Count > 0)
        {
            // The seed is the initial seed plus depth plus id, so within one run the same id at
            // the same depth always gets the same roll.
            var randomNumber = (float)new System.Random(DeathApPlayerData.Instance.GetInitialSeed() + worldId + id).NextDouble();
            
            float start = 0;
            foreach (var lvl in levelProba.weaponProbabilityByLevel)
            {
                var end = start + lvl.probability;
                if (start <= randomNumber &&  randomNumber < end)
                {
                    // The bonus roll has its own seed, the initial seed plus id plus the chosen
                    // level, so it does not depend on the first roll's generator.
                    var random = new Random(DeathApPlayerData.Instance.GetInitialSeed() + id + lvl.level);
                    level = ApplyBonusProbability(lvl.level, random, controller);
                    break;
                }
                start = end;
            }
        }
        return level;
    }

    /// <summary>
    /// Only levels below 3 can rise, and only by one. The upgrade value is divided by 100 so that
    /// it reads as a percentage: a value of 25 gives a 0.25 chance.
    /// </summary>
    private int ApplyBonusProbability(int currentLevel, Random rand, MagicCustomController ctrl)
    {
        if (currentLevel < 3)
        {
            var percentChance = SingletonMagic<PermanentUpgradesManager>.singleton.chanceOfObtainingUpgradedWeapon.GetValue(ctrl) / 100;
            if ((float) rand.NextDouble() <= percentChance)
            {
                return currentLevel + 1;
            }
        }
        return currentLevel;
    }

    /// <summary>
    /// Copies the current spawners and removes those in notInList. If nothing is left, or only
    /// arena spawners are left while arenas are excluded, it goes back to the full list and drops
    /// the notInList exclusion. It then makes up to 150 random draws. A draw is rejected if it is
    /// an excluded arena spawner or if its room is in notInSameRooms. If every draw is rejected the
    /// result is null.
    /// </summary>
    public BasicObjectSpawner GetRandomEnemySpawner(bool includeArenaSpawner, List<BasicObjectSpawner> notInList, List<RoomData> notInSameRooms)
    {
        BasicObjectSpawner res = null;
        List<BasicObjectSpawner> availableSpawner = new List<BasicObjectSpawner>();
        currentLevelEnemySpawners.CopyToCustom(ref availableSpawner);
        
        availableSpawner.RemoveFrom(notInList);
        
        bool haveValidSpawner = availableSpawner.Count > 0;
        if (haveValidSpawner &&!includeArenaSpawner)
        {
            var all = true;
            foreach (var spawner in availableSpawner)
            {
                if (spawner is not GPEArenaSpawnEnnemies
                    )
                {
                    all = false;
                    break;
                }
            }

            haveValidSpawner = !all;
        }
        
        if (!haveValidSpawner)
        { 
            // This is the fallback: the full list is copied back, so spawners from notInList can
            // be chosen again.
            currentLevelEnemySpawners.CopyToCustom(ref availableSpawner);
        }
        
        var nbTryNotFound = 0;
        while (res == null &&
               nbTryNotFound < 150)
        {
            try
            {
                int randomId = random.GetRandomInt(0, availableSpawner.Count - 1);
                res = availableSpawner[randomId];
                RoomChangeDetector detectorRoom = null;
                // The room comes from the spawner's RoomChangeDetector behaviour on its
                // controller.
                res.controller.TryGetSpecificBehavior(ref detectorRoom);

                if ((!includeArenaSpawner && res is GPEArenaSpawnEnnemies) || (nbTryNotFound < 150  && IsRoomInList(detectorRoom.myRoom, notInSameRooms)))
                {
                    res = null;
                }

                nbTryNotFound++;
            }
            catch
            {
                // Any exception ends the search, and res is returned as it stands at that moment.
                break;
            }
            
        }
        

        return res;
    }

    public override void Awake()
    {
        base.Awake();
        // RequireComponent makes sure both components sit on the same GameObject.
        MoneyManager = GetComponent<MoneyManager>();
        LuckManager = GetComponent<LuckManager>();
    }

    public void OnNewWorldTransition()
    {
        // The flag tells OnLevelLoaded to call MoneyManager's new-world hook rather than its
        // sub-level one.
        newWorldLoaded = true;
        DALevelManager.singleton.onAllRoomsLoaded += OnLevelLoaded;
    }

    public void OnNextSubLevelTransition()
    {
        newWorldLoaded = false;
        DALevelManager.singleton.onAllRoomsLoaded += OnLevelLoaded;
    }

    private void OnLevelLoaded()
    {
        // The handler removes itself first, so each transition leads to exactly one call.
        DALevelManager.singleton.onAllRoomsLoaded -= OnLevelLoaded;
        
        // A new generator is made on each level load, seeded through this component's instance ID.
        random = new MDSRandom(true, GetInstanceID());
        GetAllSpawnersInScene();
        if (newWorldLoaded)
        {
            MoneyManager.OnNewWorldLoaded();   
        }
        else
        {
            MoneyManager.OnSubLevelLoaded();
        }
        // The flag is cleared so that a later load does not count as a new world unless
        // OnNewWorldTransition runs again.
        newWorldLoaded = false;
    }

    /// <summary>
    /// Walks every registered controller and keeps each BasicObjectSpawner behaviour whose category
    /// is in the authorized list from data. The list is cleared first so that spawners from the
    /// previous level are dropped.
    /// </summary>
    private void GetAllSpawnersInScene()
    {
        currentLevelEnemySpawners.Clear();
        int controllerIndex = 0;
        int itemIndex = 0;
        MagicCustomController nextCtrl = null;
        
        while (MagicCustomController.allControllers.GetNext(ref controllerIndex, ref itemIndex, ref  nextCtrl))
        {
            BasicObjectSpawner spawner = null;
            if (nextCtrl.TryGetSpecificBehavior<BasicObjectSpawner>(ref spawner) && data.authorizedSpawnerCategories.Contains(spawner.category))
            {
                currentLevelEnemySpawners.Add(spawner);
            }
        }
    }
    
    /// <summary>
    /// Compares each entry with ==. A null list gives false.
    /// </summary>
    private bool IsRoomInList(RoomData room, List<RoomData> rooms)
    {
        if (rooms != null)
        {
            foreach (var t in rooms)
            {
                if (room == t)
                { 
                    return true;
                }
            }

        }

        return false;
    }
}
