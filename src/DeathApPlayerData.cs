/*
 * Holds the per-run state of the game's player and moves it between the live player objects and a
 * serializable record. The record is a DeathApData kept in the base class's player data list, and
 * most methods fetch it by player index and cast it before reading or changing a field.
 * Collectible counts go either to PersistentGameData or to the per-run record, depending on
 * PermanentCollectibles. SavePlayerFlags copies values from the spawned player's behaviors into
 * the record and then calls BeforeChangeLevel, which turns scriptable references into savable IDs.
 * ApplySavedPlayerFlag calls AfterChangeLevel to turn those IDs back into references and then
 * pushes the values into the behaviors. OnBeforeSave and OnAfterLoad do the same ID conversion for
 * a full save and cover every nested object that holds references.
 */
using System.Collections.Generic;
using Magic.Gameplay.GameRun.Challenges;
using Magic.Helpers;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class DeathApPlayerData : PlayerData
{
    /// <summary>
    /// Typed view of the base singleton. The 'as' cast yields null when the base instance is unset
    /// or is another PlayerData subclass, so Init must have run before callers dereference this.
    /// </summary>
    public static DeathApPlayerData Instance
    {
        get { return instance as DeathApPlayerData; }
    }

    // Moved to PersistentGameData for new PlayerDatas
    public List<int> PermanentCollectibles { get; internal set; }

    /// <summary>
    /// Assets gathered and loaded by PreLoadSaveDependantData for saved status effects. That method
    /// replaces the list only when it finds at least one dependency, and otherwise just clears the
    /// existing list.
    /// </summary>
    public List<Magic.Packages.MagicLoading.Runtime.Loading.MagicAsset> CurrentCursesDependencies { get; private set; }

    /// <summary>
    /// Makes this object the base singleton, so Instance resolves to it, and then asks
    /// ForgeSettings to pick a new alternate scythe.
    /// </summary>
    public void Init()
    {
        PlayerData.instance = this;
        SingletonScriptableObject<ForgeSettings>.Instance.ChooseNewAlternateScythe();
    }

    /// <summary>
    /// Appends a fresh DeathApData to the base list. The accessors below read entries back through
    /// GetPlayerData and cast them to DeathApData.
    /// </summary>
    public override void CreatePlayerData()
    {
        DeathApData createdData = new DeathApData();
        allPlayersData.Add(createdData);
    }

    public DeathApData GetDeathApPlayerData()
    {
        // Always reads player 0 and returns null if that entry is not a DeathApData.
        return GetPlayerData(0) as DeathApData;
    }

    /// <summary>
    /// Curse effects are recorded only on player 0. The ??= creates the container if it is null, so
    /// the first curse added never meets a null reference.
    /// </summary>
    public void AddModifierFromCurse(GlobalDataModifier modifier)
    {
        var dapData = GetPlayerData(0) as DeathApData;
        dapData.cursesEffectsSave ??= new CursesEffectsSave();
        dapData.cursesEffectsSave.AddModifierFromCurse(modifier);
    }

    public void AddStatusFromCurse(GenericStatusData statusData)
    {
        var dapData = GetPlayerData(0) as DeathApData;
        dapData.cursesEffectsSave ??= new CursesEffectsSave();
        dapData.cursesEffectsSave.AddStatusFromCurse(statusData);
    }

    /// <summary>
    /// Returns null when there is no player 0 record, no curse container, or no list, so callers
    /// must check the result.
    /// </summary>
    public List<GlobalDataModifier> GetModifiersFromCurses()
    {
        var dapData = GetPlayerData(0) as DeathApData;
        return dapData?.cursesEffectsSave?.modifiersFromCurses;
    }

    public List<GenericStatusData> GetStatusFromCurses()
    {
        var dapData = GetPlayerData(0) as DeathApData;
        return dapData?.cursesEffectsSave?.statusFromCurses;
    }

    /// <summary>
    /// Replaces the stored challenge, breakroom and quest lists for one player with the given ones.
    /// Each target list is created if null and cleared first, so calling this twice does not pile
    /// up entries. The cast result is used without a null check, so a record of another type throws
    /// here.
    /// </summary>
    public void SaveCurrentRunChallenges(List<EndOfGameRunChallenge> challenges, List<BreakroomChallenge> breakRoomChallenges, List<UnlockLevelQuest> unlockLevelQuests, int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;

        dapData.endOfGameRunChallenges ??= new List<EndOfGameRunChallenge>();
        dapData.endOfGameRunChallenges.Clear();

        dapData.breakRoomChallenges ??= new List<BreakroomChallenge>();
        dapData.breakRoomChallenges.Clear();

        dapData.unlockLevelQuests ??= new List<UnlockLevelQuest>();
        dapData.unlockLevelQuests.Clear();

        // Stores the result of Copy() for each end-of-run challenge rather than the instance that
        // was passed in.
        foreach (var challenge in challenges)
        {
            dapData.endOfGameRunChallenges.Add(challenge.Copy());
        }
        // CopyToCustom takes the field by ref, so the helper can write into or replace the stored
        // list.
        breakRoomChallenges.CopyToCustom(ref dapData.breakRoomChallenges);
        unlockLevelQuests.CopyToCustom(ref dapData.unlockLevelQuests);

    }

    /// <summary>
    /// Returns the stored list itself, which is null until SaveCurrentRunChallenges or
    /// ReinitPlayerFlags has set it.
    /// </summary>
    public List<EndOfGameRunChallenge> GetCurrentRunChallenges(int playerIndex = 0)
    {
        return (GetPlayerData(playerIndex) as DeathApData).endOfGameRunChallenges;
    }

    public List<BreakroomChallenge> GetBreakRoomChallenges(int playerIndex = 0)
    {
        return (GetPlayerData(playerIndex) as DeathApData).breakRoomChallenges;
    }

    public List<UnlockLevelQuest> GetUnlockLevelQuests(int playerIndex = 0)
    {
        return (GetPlayerData(playerIndex) as DeathApData).unlockLevelQuests;
    }

    /// <summary>
    /// The field starts as null and is filled from BeforeElevatorManager by SavePlayerFlags or set
    /// to an empty list by ReinitPlayerFlags.
    /// </summary>
    public List<BeforeElevatorContract> GetCurrentRunContracts(int playerIndex = 0)
    {
        return (GetPlayerData(playerIndex) as DeathApData).beforeElevatorContracts;
    }

    /// <summary>
    /// The Contains check keeps the list free of duplicates. The list is not serialized directly;
    /// it is written as IDs into save_alreadyEquippedWeapons by OnBeforeSave and BeforeChangeLevel.
    /// </summary>
    public void AddEquippedWeapon(Flag weaponFlag, int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        if (!dapData.alreadyEquippedWeapons.Contains(weaponFlag))
        {
            dapData.alreadyEquippedWeapons.Add(weaponFlag);
        }
    }

    public bool HasAlreadyEquippedWeapon(Flag weaponFlag, int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        return dapData.alreadyEquippedWeapons.Contains(weaponFlag);
    }

    /// <summary>
    /// The coffee flag and level are plain fields on the record. ReinitPlayerFlags sets them back
    /// to false and 0.
    /// </summary>
    public void ChangeCoffeState(bool state, int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        dapData.isCoffeTaken = state;
    }

    /// <summary>
    /// Increments with no upper bound.
    /// </summary>
    public void IncreaseCoffeLevel(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        dapData.CoffeLevel++;
    }

    public bool GetCoffeState(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        return dapData.isCoffeTaken;
    }

    public int GetCoffeLevel(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        return dapData.CoffeLevel;
    }

    /// <summary>
    /// Counts failures until ResetAnimaTransformFailed is called. ReinitPlayerFlags also zeroes it
    /// at a new run.
    /// </summary>
    public void IncreaseAnimaTransfromFailed(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        dapData.animaTransformFailed++;
    }

    public void ResetAnimaTransformFailed(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        dapData.animaTransformFailed = 0;
    }

    public int GetAnimaTransformFailed(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        return dapData.animaTransformFailed;
    }
    

    /// <summary>
    /// Sums the two stored counts. For example, anima 120 and rare anima 5 give 125. These are the
    /// values written by the last SavePlayerFlags, not the live AnimaManager counts.
    /// </summary>
    public int GetAllAnimaCount(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        return dapData.anima + dapData.rareAnima;
    }

    public int GetAnimaCount(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        return dapData.anima;
    }

    public int GetRareAnimaCount(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        return dapData.rareAnima;
    }

    /// <summary>
    /// Works like the anima failure counter: it goes up here, is zeroed by ResetArenaRewardFailed,
    /// and is also zeroed by ReinitPlayerFlags.
    /// </summary>
    public void IncreaseArenaRewardFailed(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        dapData.arenaRewardFailed++;
    }

    public void ResetArenaRewardFailed(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        dapData.arenaRewardFailed = 0;
    }

    public int GetArenaRewardFailed(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        return dapData.arenaRewardFailed;
    }

    /// <summary>
    /// Creates the statistics object if it is null, so the caller always gets an instance to write
    /// into.
    /// </summary>
    public RunStatistics GetRunStatistics(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;

        if (dapData.statistics == null)
            dapData.statistics = new RunStatistics();
        return dapData.statistics;
    }


    /// <summary>
    /// Adds to a collectible. Types listed in PermanentCollectibles change the PersistentGameData
    /// array, and all other types change the per-run array. For example, with type 3 listed and an
    /// increment of 1, the persistent entry 3 goes up by one. An index at or past the array length
    /// logs an error and returns before the UI refresh and the event.
    /// </summary>
    public override void IncrementCollectibleCount(int playerIndex, int collectibleType, int incrementValue = 1)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        if (PermanentCollectibles != null && PermanentCollectibles.Contains(collectibleType))
        {
            if (collectibleType >= PersistentGameData.instance.allData.collectibles.collectibleAndValues.Length)
            {
                Magic.Helpers.MagicDebug.DebugLogError($"DeathApPlayerData : IncrementCollectibleCount : PersistentGameData doesnt contain collectible with {collectibleType} index ");
                return;
            }
            PersistentGameData.instance.allData.collectibles.collectibleAndValues[collectibleType].val += incrementValue;
        }
        else
        {
            if (collectibleType >= dapData.collectibles.collectibleAndValues.Length)
            {
                Magic.Helpers.MagicDebug.DebugLogError($"DeathApPlayerData : IncrementCollectibleCount : PlayerData doesnt contain collectible with {collectibleType} index ");
                return;
            }
            dapData.collectibles.collectibleAndValues[collectibleType].val += incrementValue;
        }
        // A player is looked up only if one has been spawned at this index. The Unity object bool
        // check then skips the UI refresh for a missing or destroyed player.
        UserControllableSimple player = playerIndex < PlayerSpawner.SpawnedPlayers.Count ? PlayerSpawner.SpawnedPlayers[playerIndex] : null;
        if (player && player.controller.TryGetSpecificBehavior(out PlayerUIBehavior playerUIBehavior))
        {
            playerUIBehavior.CurrencyUI.UpdateCurrencyValue(false);
        }

        // Send game run event
        SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunManager>.singleton.SendGameRunEvent(new Magic.Gameplay.GameRunEvents.CurrencyCollectedGameRunEvent(incrementValue, collectibleType));
    }

    /// <summary>
    /// Uses the same routing as IncrementCollectibleCount but has no length check, so an index
    /// outside the array throws. Only the spent currency's UI entry is refreshed.
    /// </summary>
    public override void SpendCollectible(int playerIndex, int collectibleType, int spendValue)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        if (PermanentCollectibles != null && PermanentCollectibles.Contains(collectibleType))
        {
            PersistentGameData.instance.allData.collectibles.collectibleAndValues[collectibleType].val -= spendValue;
        }
        else
        {
            dapData.collectibles.collectibleAndValues[collectibleType].val -= spendValue;
        }

        UserControllableSimple player = playerIndex < PlayerSpawner.SpawnedPlayers.Count ? PlayerSpawner.SpawnedPlayers[playerIndex] : null;
        if (player && player.controller.TryGetSpecificBehavior(out PlayerUIBehavior playerUIBehavior))
        {
            playerUIBehavior.CurrencyUI.UpdateSpecificCurrencyValue(collectibleType);
        }

        // Send game run event
        SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunManager>.singleton.SendGameRunEvent(new Magic.Gameplay.GameRunEvents.SpendCurrencyGameRunEvent(spendValue, collectibleType));
    }

    /// <summary>
    /// Reads from the same store that IncrementCollectibleCount and SpendCollectible write to for
    /// this type.
    /// </summary>
    public override int GetCollectibleCount(int playerIndex, int collectibleType)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        if (PermanentCollectibles != null && PermanentCollectibles.Contains(collectibleType))
        {
            return PersistentGameData.instance.allData.collectibles.collectibleAndValues[collectibleType].val;
        }
        else
            return dapData.collectibles.collectibleAndValues[collectibleType].val;
    }

    /// <summary>
    /// Does nothing when no DeathApData exists for the index.
    /// </summary>
    public override void SetCurrentLevel(string levelName, int playerIndex = 0)
    {
        DeathApData data = GetPlayerData(playerIndex) as DeathApData;
        if (data != null)
            data.currentLevel = levelName;
    }
    
    /// <summary>
    /// An empty stored name counts as unset. It is filled lazily from DALevelManager's current
    /// level name and kept, so later calls return it without consulting the manager. With no
    /// record, it returns an empty string.
    /// </summary>
    public override string GetCurrentLevel(int playerIndex = 0)
    {
        DeathApData data = GetPlayerData(playerIndex) as DeathApData;
        if (data != null && data.currentLevel == "")
            data.currentLevel = DALevelManager.Instance.currentLevelName;
        if (data == null)
            return "";

        return data.currentLevel;
    }

    /// <summary>
    /// Casts in two steps and silently does nothing if the entry is missing or is not a
    /// DeathApData.
    /// </summary>
    public void SetInitialSeed(int seed, int playerIndex = 0)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        if (data != null)
        {
            DeathApPlayerData.DeathApData dapData = data as DeathApPlayerData.DeathApData;
            if (dapData != null)
            {
                dapData.subLevelInfo.inilitalSeed = seed;
            }
        }
    }

    /// <summary>
    /// Returns 0 when there is no DeathApData for the index, the same value as a fresh record.
    /// </summary>
    public int GetInitialSeed(int playerIndex = 0)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        if (data != null)
        {
            DeathApPlayerData.DeathApData dapData = data as DeathApPlayerData.DeathApData;
            if (dapData != null)
            {
                return (dapData as DeathApPlayerData.DeathApData).subLevelInfo.inilitalSeed;
            }
        }
        return 0;
    }


    /// <summary>
    /// Records the chunk chosen for a sublevel. It resolves the generator descriptor from the
    /// chunk, stores its AssetGUID as the chunk name (or an empty string when no descriptor
    /// resolves), and picks the visual category. chunkData is dereferenced, so it must not be null;
    /// SetNullSubLevelInfo covers that case.
    /// </summary>
    public void SetCurrentSubLevelInfo(int index, LevelChunkData chunkData, LevelChunkData.GenDescriptorInfo chunkGenDescInfo, DALevelManagerData.CategoryStatusInfo[] categoryStatus, int playerIndex = 0)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        if (data != null)
        {
            DeathApPlayerData.DeathApData dapData = data as DeathApPlayerData.DeathApData;
            if (dapData != null)
            {
                dapData.subLevelInfo.subLevelIndex = index;
                dapData.subLevelInfo.subLevelChunkData = chunkData;
                dapData.subLevelInfo.chunkGenDesc = chunkData.GetLevelGenDescFromGenDescriptorInfo(chunkGenDescInfo);
                dapData.subLevelInfo.selectedChunkName = (dapData.subLevelInfo.chunkGenDesc != null) ? dapData.subLevelInfo.chunkGenDesc.AssetGUID : string.Empty;
                // When the descriptor info asks for a visual override, the override category wins
                // over the chunk's own category.
                dapData.subLevelInfo.selectedChunkCategory = chunkGenDescInfo.overrideCategoryVisual ? chunkGenDescInfo.overrideCategory : chunkData.category;
                dapData.subLevelInfo.categoryStatus = categoryStatus;
                // Logs the chunk's own category, not the override, together with the run timer.
                // This happens only if a statistics object exists.
                if (dapData.statistics != null)
                    dapData.statistics.AddChunkInfo(chunkData.category, dapData.timer);

            }
        }
    }

    /// <summary>
    /// Clears the chunk references for a sublevel that has no chunk. It leaves
    /// selectedChunkCategory and the initial seed as they were.
    /// </summary>
    public void SetNullSubLevelInfo(int index, int playerIndex = 0)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        if (data != null)
        {
            DeathApPlayerData.DeathApData dapData = data as DeathApPlayerData.DeathApData;
            if (dapData != null)
            {
                dapData.subLevelInfo.subLevelIndex = index;
                dapData.subLevelInfo.subLevelChunkData = null;
                dapData.subLevelInfo.chunkGenDesc = null;
                dapData.subLevelInfo.selectedChunkName = string.Empty;
                dapData.subLevelInfo.categoryStatus = null;
            }
        }
    }

    /// <summary>
    /// Returns -1 when there is no record, which cannot be confused with a real index of 0.
    /// </summary>
    public int GetCurrentSubLevelIndex(int playerIndex = 0)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        if (data == null)
            return -1;

        return (data as DeathApPlayerData.DeathApData).subLevelInfo.subLevelIndex;
    }

    /// <summary>
    /// Writes through the cast without a null check, unlike the getter above.
    /// </summary>
    public void SetCurrentSubLevelIndex(int index, int playerIndex = 0)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        (data as DeathApData).subLevelInfo.subLevelIndex = index;
    }

    public LevelChunkData GetSubLevelChunkData(int playerIndex = 0)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        if (data == null)
            return null;

        return (data as DeathApPlayerData.DeathApData).subLevelInfo.subLevelChunkData;
    }

    public Magic.Generator.AssetReferenceLevelGenDescriptor GetSubLevelChunkGenerator(int playerIndex = 0)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        if (data == null)
            return null;

        return (data as DeathApPlayerData.DeathApData).subLevelInfo.chunkGenDesc;
    }

    /// <summary>
    /// Returns null when there is no record; a fresh SubLevelInfo holds an empty string instead.
    /// </summary>
    public string GetSubLevelChunkCategory(int playerIndex = 0)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        if (data == null)
            return null;

        return (data as DeathApPlayerData.DeathApData).subLevelInfo.selectedChunkCategory;
    }

    public int GetTimesUsedAnimaFountain(int playerIndex = 0)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        return (data as DeathApData).timesUsedAnimaFountain;
    }

    /// <summary>
    /// The increase is 1 by default. Callers can pass a larger step.
    /// </summary>
    public void IncreaseTimesUsedAnimaFountain(int playerIndex = 0, int increase = 1)
    {
        DeathApPlayerData.Data data = GetPlayerData(playerIndex) as DeathApPlayerData.Data;
        (data as DeathApData).timesUsedAnimaFountain += increase;
    }

    /// <summary>
    /// Returns the field as is, with no lazy creation. It starts as a new instance and is replaced
    /// by ReinitPlayerFlags.
    /// </summary>
    public ArtefactsData GetArtefactData(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;
        return dapData.artefactsData;
    }

    /// <summary>
    /// Creates the achievement data if it is null, so callers always get an object.
    /// </summary>
    public DAAchievementData GetAchievementData(int playerIndex = 0)
    {
        var dapData = GetPlayerData(playerIndex) as DeathApData;

        if (dapData.achievementData == null)
            dapData.achievementData = new DAAchievementData();
        return dapData.achievementData;
    }

    /// <summary>
    /// The serializable per-player run record. Fields marked NonSerialized hold scriptable
    /// references that are saved through the private save_ string IDs. OnBeforeSave or
    /// BeforeChangeLevel must fill those IDs before serialization, and OnAfterLoad or
    /// AfterChangeLevel must turn them back into references before use.
    /// </summary>
    [System.Serializable]
    public class DeathApData : PlayerData.Data
    {
        public int restroomIndex = 0;
        public int anima = 0;
        public int rareAnima = 0;
        public int animaTransformFailed = 0;
        public float restRatio = 0;
        public float permanentDamage = 0;
        public TemporaryHealthInstance temporaryHealthInstance = null;
        public int shopLevel = 0;
        public int CoffeLevel = 0;
        public int arenaRewardFailed = 0;
        public string previousLevel = "";
        public PlayerMeleeFightComponent.WeaponInfo[] weaponInfo = null;
        /// <summary>
        /// Persisted only through save_scytheAlternative.
        /// </summary>
        [System.NonSerialized]
        public Flag scytheAlternative = null;
        public SubLevelInfo subLevelInfo = new SubLevelInfo();
        public List<StatusList> statusList = new List<StatusList>();
        /// <summary>
        /// These three lists start as null and are created by SaveCurrentRunChallenges or
        /// ReinitPlayerFlags.
        /// </summary>
        public List<EndOfGameRunChallenge> endOfGameRunChallenges = null;
        public List<BreakroomChallenge> breakRoomChallenges = null;
        public List<UnlockLevelQuest> unlockLevelQuests = null;
        /// <summary>
        /// Persisted only through save_alreadyEquippedWeapons.
        /// </summary>
        [System.NonSerialized]
        public List<Flag> alreadyEquippedWeapons = new List<Flag>();
        public List<BeforeElevatorContract> beforeElevatorContracts = null;
        public List<ForgeSettings.ScytheTransformInfo> scytheTransformTree = new List<ForgeSettings.ScytheTransformInfo>();
        public List<RewardManager.LootChanceSave>lootChanceSaves = new List<RewardManager.LootChanceSave>();
        public bool isCoffeTaken = false;
        public int timesUsedAnimaFountain = 0;
        public RunStatistics statistics = new RunStatistics();
        public ArtefactsData artefactsData = new ArtefactsData();
        public DAAchievementData achievementData = new DAAchievementData();
        public CursesEffectsSave cursesEffectsSave = new CursesEffectsSave();

        /// <summary>
        /// ID forms of the NonSerialized Flag references above, written before a save and read back
        /// after a load.
        /// </summary>
        [SerializeField] private string save_scytheAlternative;
        [SerializeField] private List<string> save_alreadyEquippedWeapons;

        /// <summary>
        /// Leaves every field as it is. Run values are set back by ReinitPlayerFlags.
        /// </summary>
        public override void Reset()
        {
        }

        /// <summary>
        /// Prepares the whole record for serialization by asking each nested object to store its
        /// references as IDs. Every collection and object is null-checked first, so missing parts
        /// are skipped.
        /// </summary>
        public override void OnBeforeSave()
        {
            base.OnBeforeSave();
            for (int i = 0; weaponInfo != null && i < weaponInfo.Length; i++)
            {
                weaponInfo[i].OnBeforeSave();
            }
            for (int i = 0; scytheTransformTree != null && i < scytheTransformTree.Count; i++)
            {
                scytheTransformTree[i].OnBeforeSave();
            }
            // Looks up the Flag's savable ID in ScriptableSaveDatabase and stores it in place of
            // the reference.
            save_scytheAlternative = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(Flag), scytheAlternative);

            SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDsFromScriptableList(typeof(Flag), alreadyEquippedWeapons, ref save_alreadyEquippedWeapons, true);
            if (subLevelInfo != null)
                subLevelInfo.OnBeforeSave();
            for (int i = 0; endOfGameRunChallenges != null && i < endOfGameRunChallenges.Count; i++)
            {
                endOfGameRunChallenges[i].OnBeforeSave();
            }
            for (int i = 0; breakRoomChallenges != null && i < breakRoomChallenges.Count; i++)
            {
                breakRoomChallenges[i].OnBeforeSave();
            }
            for (int i = 0; unlockLevelQuests != null && i < unlockLevelQuests.Count; i++)
            {
                unlockLevelQuests[i].OnBeforeSave();
            }
            for (int i = 0; statusList != null && i < statusList.Count; i++)
            {
                statusList[i].OnBeforeSave();
            }
            if (temporaryHealthInstance != null)
            {
                temporaryHealthInstance.OnBeforeSave();
            }
            if (beforeElevatorContracts != null)
            {
                foreach (BeforeElevatorContract contract in beforeElevatorContracts)
                {
                    contract.OnBeforeSave();
                }
            }
            if (statistics != null)
            {
                statistics.OnBeforeSave();
            }
            if (cursesEffectsSave != null)
            {
                cursesEffectsSave.OnBeforeSave();
            }
        }

        /// <summary>
        /// Mirror of OnBeforeSave. It must run after deserialization and before any NonSerialized
        /// reference is read, because those references are empty until the IDs are resolved here.
        /// </summary>
        public override void OnAfterLoad()
        {
            base.OnAfterLoad();
            for (int i = 0; weaponInfo != null && i < weaponInfo.Length; i++)
            {
                weaponInfo[i].OnAfterLoad();
            }
            for (int i = 0; scytheTransformTree != null && i < scytheTransformTree.Count; i++)
            {
                scytheTransformTree[i].OnAfterLoad();
            }
            // The cast gives null when the ID does not resolve to a Flag.
            scytheAlternative = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(Flag), save_scytheAlternative) as Flag;

            SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferencesFromSavableIDList(typeof(Flag), save_alreadyEquippedWeapons, true, ref alreadyEquippedWeapons);
            if (subLevelInfo != null)
                subLevelInfo.OnAfterLoad();
            for (int i = 0; endOfGameRunChallenges != null && i < endOfGameRunChallenges.Count; i++)
            {
                endOfGameRunChallenges[i].OnAfterLoad();
            }
            for (int i = 0; breakRoomChallenges != null && i < breakRoomChallenges.Count; i++)
            {
                breakRoomChallenges[i].OnAfterLoad();
            }
            for (int i = 0; unlockLevelQuests != null && i < unlockLevelQuests.Count; i++)
            {
                unlockLevelQuests[i].OnAfterLoad();
            }
            for (int i = 0; statusList != null && i < statusList.Count; i++)
            {
                statusList[i].OnAfterLoad();
            }
            if (temporaryHealthInstance != null)
            {
                temporaryHealthInstance.OnAfterLoad();
            }
            if (beforeElevatorContracts != null)
            {
                foreach (BeforeElevatorContract contract in beforeElevatorContracts)
                {
                    contract.OnAfterLoad();
                }
            }
            if (statistics != null)
            {
                statistics.OnAfterLoad();
            }
            if (cursesEffectsSave != null)
            {
                cursesEffectsSave.OnAfterLoad();
            }
        }

        /// <summary>
        /// A lighter OnBeforeSave used when changing levels. It converts only the weapons, scythe
        /// tree, alternate scythe, equipped weapons and statistics, and leaves sublevel info,
        /// challenges, statuses, contracts and curse effects untouched. SavePlayerFlags calls it
        /// last.
        /// </summary>
        public void BeforeChangeLevel()
        {
            base.OnBeforeSave();
            for (int i = 0; weaponInfo != null && i < weaponInfo.Length; i++)
            {
                weaponInfo[i].OnBeforeSave();
            }
            for (int i = 0; scytheTransformTree != null && i < scytheTransformTree.Count; i++)
            {
                scytheTransformTree[i].OnBeforeSave();
            }
            save_scytheAlternative = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(Flag), scytheAlternative);
            SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDsFromScriptableList(typeof(Flag), alreadyEquippedWeapons, ref save_alreadyEquippedWeapons, true);
            if (statistics != null)
            {
                statistics.OnBeforeSave();
            }
        }

        /// <summary>
        /// Counterpart of BeforeChangeLevel for the same subset of fields. ApplySavedPlayerFlag
        /// calls it before reading any of them.
        /// </summary>
        public void AfterChangeLevel()
        {
            base.OnAfterLoad();
            for (int i = 0; weaponInfo != null && i < weaponInfo.Length; i++)
            {
                weaponInfo[i].OnAfterLoad();
            }
            for (int i = 0; scytheTransformTree != null && i < scytheTransformTree.Count; i++)
            {
                scytheTransformTree[i].OnAfterLoad();
            }
            scytheAlternative = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(Flag), save_scytheAlternative) as Flag;

            // The list is emptied here, so afterwards it holds only what the refill from
            // save_alreadyEquippedWeapons puts into it.
            alreadyEquippedWeapons.Clear();
            SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferencesFromSavableIDList(typeof(Flag), save_alreadyEquippedWeapons, true, ref alreadyEquippedWeapons);
            if (statistics != null)
            {
                statistics.OnAfterLoad();
            }
        }
    }

    /// <summary>
    /// Describes the current sublevel. The chunk data survives saving through
    /// save_subLevelChunkData. chunkGenDesc has no ID counterpart and is set only by
    /// SetCurrentSubLevelInfo.
    /// </summary>
    [System.Serializable]
    public class SubLevelInfo : System.Object, ISaveCallbackReceiver
    {
        public int inilitalSeed = 0;
        public int subLevelIndex = 0;

        [System.NonSerialized]
        public LevelChunkData subLevelChunkData = null;
        [System.NonSerialized]
        public Magic.Generator.AssetReferenceLevelGenDescriptor chunkGenDesc = null;

        public string selectedChunkName = string.Empty;
        public string selectedChunkCategory = string.Empty;
        /// <summary>
        /// Set together with the chunk by SetCurrentSubLevelInfo and set to null by
        /// SetNullSubLevelInfo.
        /// </summary>
        public DALevelManagerData.CategoryStatusInfo[] categoryStatus = null;
        [SerializeField] private string save_subLevelChunkData;

        public void OnBeforeSave()
        {
            save_subLevelChunkData = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(LevelChunkData),subLevelChunkData);
        }

        public void OnAfterLoad()
        {
            subLevelChunkData = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(LevelChunkData), save_subLevelChunkData) as LevelChunkData;
        }
    }

    /// <summary>
    /// A snapshot of one active status effect, taken by SavePlayerFlags and replayed through
    /// StatusBehavior.RegisterEffect by ApplySavedPlayerFlag.
    /// </summary>
    [System.Serializable]
    public class StatusList : System.Object, ISaveCallbackReceiver
    {
        /// <summary>
        /// Persisted only through save_data, and null after load if that ID does not resolve.
        /// </summary>
        [System.NonSerialized]
        public GenericStatusData savedEffects;
        public float remainingTime;
        public List<StatusChance> listChances;
        public bool shouldExecuteActionsOnPlayerSpawned;
        public int nbStacks;
        [SerializeField] private string save_data;
        public List<int> upgradeIds = new List<int>();

        public void OnBeforeSave()
        {
            save_data = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(GenericStatusData), savedEffects);
        }

        public void OnAfterLoad()
        {
            savedEffects = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(GenericStatusData), save_data) as GenericStatusData;
        }
    }

    /// <summary>
    /// Artefact counters for the run. isOpen has three slots, all false at creation.
    /// ReinitPlayerFlags replaces the whole object.
    /// </summary>
    [System.Serializable]
    public class ArtefactsData
    {
        public int artefactAmount = 0;
        public int animaSpent = 0;
        public int prismiumSpent = 0;
        public bool[] isOpen = new bool[3];
    }

    /// <summary>
    /// Plain counters and ID lists for achievement tracking, created lazily by GetAchievementData.
    /// </summary>
    [System.Serializable]
    public class DAAchievementData
    {
        public int totalContracts = 0;
        public int scythesUnlocked = 0;
        public int capesUnlocked = 0;
        public int spellsUnlocked = 0;
        public int renovatorItemsUnlocked = 0;
        

        public List<int> readPumpQuinnDialogIds = new List<int>();
        public List<int> readTourGuideDialogIds = new List<int>();

        public List<string> metEmployees = new List<string>();
        public List<string> killedThanagers = new List<string>();
    }

    /// <summary>
    /// Copies the live state of the spawned player into the record before a level change. The base
    /// part always runs for player 0, while the rest uses playerIndex. Each behavior is read only
    /// if the controller has it. The method finishes with BeforeChangeLevel so the references are
    /// already stored as IDs.
    /// </summary>
    public override void SavePlayerFlags(int playerIndex = 0)
    {
        //Saving player datas that should be saved in any cases
        base.SavePlayerFlags(0);

        // With no spawned player there is nothing live to read, so only the base flags are saved.
        if (PlayerSpawner.SpawnedPlayers.Count == 0)
            return;

        DeathApData data = GetPlayerData(playerIndex) as DeathApData;
        // playerIndex must be below the spawned count, or the indexer throws.
        UserControllableSimple player = PlayerSpawner.SpawnedPlayers[playerIndex];

        AnimaManager animaManager = null;
        if (player.controller.TryGetSpecificBehavior(out animaManager))
        {
            data.anima = animaManager.AnimaCount;
            data.rareAnima = animaManager.RareAnimaCount;
        }

        ClassicHealthManager healthManager = null;
        if (player.controller.TryGetSpecificBehavior(out healthManager))
        {
            data.permanentDamage = healthManager.CurrentPermanentDamage;
            data.temporaryHealthInstance = healthManager.TemporaryHealth;
        }

        RestingWeaponBehavior restingWpnBehavior = null;
        if (player.controller.TryGetSpecificBehavior(out restingWpnBehavior))
        {
            data.restRatio = restingWpnBehavior.RestAtkRatio;
        }

        PlayerMeleeFightComponent meleeFightComponent = null;
        if (player.controller.TryGetSpecificBehavior(out meleeFightComponent))
        {
            // Always four slots in a fixed order: normal, additional 1, additional 2, trash.
            // ApplySavedPlayerFlag depends on this order.
            data.weaponInfo = new PlayerMeleeFightComponent.WeaponInfo[4];
            data.weaponInfo[0] = new PlayerMeleeFightComponent.WeaponInfo(meleeFightComponent.CurrentNormalWeapon);
            data.weaponInfo[1] = new PlayerMeleeFightComponent.WeaponInfo(meleeFightComponent.CurrentAdditionalWeapon1);
            data.weaponInfo[2] = new PlayerMeleeFightComponent.WeaponInfo(meleeFightComponent.CurrentAdditionalWeapon2);
            data.weaponInfo[3] = new PlayerMeleeFightComponent.WeaponInfo(meleeFightComponent.CurrentTrashWeapon);
        }

        StatusBehavior statusBehavior = null;
        if (player.controller.TryGetSpecificBehavior(out statusBehavior))
        {
            // The list is rebuilt from scratch on every save, so effects that ended since the last
            // save are dropped.
            data.statusList.Clear();
            if (statusBehavior.AllEffects.Count > 0)
            {
                for (int i = 0; i < statusBehavior.AllEffects.Count; i++)
                {
                    // Only Statu_GameActionListenEventBehavior effects can set this flag; all
                    // other effects save false.
                    bool shouldExecuteActionsOnPlayerSpawned = statusBehavior.AllEffects[i] is Statu_GameActionListenEventBehavior ? (statusBehavior.AllEffects[i] as Statu_GameActionListenEventBehavior).shouldExecuteActionsOnPlayerSpawn : false;

                    data.statusList.Add(
                        new StatusList()
                        {
                            savedEffects = statusBehavior.AllEffects[i].MyStatuData,
                            remainingTime = statusBehavior.AllEffects[i].Timer,
                            listChances = statusBehavior.AllEffects[i].CurrentStatusChances,
                            shouldExecuteActionsOnPlayerSpawned = shouldExecuteActionsOnPlayerSpawned,
                            nbStacks = statusBehavior.AllEffects[i].NbStacks,
                            upgradeIds = statusBehavior.AllEffects[i].activatedUpgradesId
                        });
                }
            }
        }

        // The list is cleared when present, then CopyToCustomEnumerable gets the field by ref so
        // it can fill or replace it with the manager's current contracts.
        data.beforeElevatorContracts?.Clear();
        SingletonNoEdit<BeforeElevatorManager>.singleton.CurrentContracts.CopyToCustomEnumerable(ref data.beforeElevatorContracts);

        data.scytheAlternative = SingletonScriptableObject<ForgeSettings>.Instance.AlternativeScythe;
        SingletonNoEdit<RewardManager>.singleton.lootChancesSave.CopyToCustomEnumerable(ref data.lootChanceSaves);
        data.scytheTransformTree = SingletonScriptableObject<ForgeSettings>.Instance.ScytheTransformTree;
        // Converts the references gathered above into IDs right away.
        data.BeforeChangeLevel();
    }

    /// <summary>
    /// Sets the record back to new-run values and clears the live systems that mirror it. The base
    /// part always runs for player 0. Lists are replaced with new instances, while statusList is
    /// cleared in place.
    /// </summary>
    public override void ReinitPlayerFlags(int playerIndex = 0)
    {
        base.ReinitPlayerFlags(0);
        DeathApData data = GetPlayerData(playerIndex) as DeathApData;
        data.anima = 0;
        data.rareAnima = 0;
        data.permanentDamage = 0.0f;
        data.restRatio = 0.0f;
        data.weaponInfo = null;
        data.scytheAlternative = null;
        data.isCoffeTaken = false;
        data.CoffeLevel = 0;
        data.shopLevel = 0;
        data.restroomIndex = 0;
        data.animaTransformFailed = 0;
        data.arenaRewardFailed = 0;
        data.lootChanceSaves = new List<RewardManager.LootChanceSave>();
        data.timesUsedAnimaFountain = 0;
        data.alreadyEquippedWeapons = new List<Flag>();
        data.endOfGameRunChallenges = new List<EndOfGameRunChallenge>();
        data.breakRoomChallenges = new List<BreakroomChallenge>();

        data.statusList.Clear();
        data.statistics = new RunStatistics();
        data.scytheTransformTree = null;
        data.artefactsData = new ArtefactsData();
        data.cursesEffectsSave = new CursesEffectsSave();

        StatusBehavior statusBehavior = null;
        // Reads the first spawned player, not playerIndex, and skips the call when no player
        // exists.
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior(out statusBehavior);
        if (statusBehavior != null)
        {
            statusBehavior.UnregisterAll();
        }

        // Existing contracts are disabled one by one before both the record and
        // BeforeElevatorManager drop them. If the field was null, it becomes an empty list.
        if (data.beforeElevatorContracts != null)
        {
            foreach (BeforeElevatorContract contract in data.beforeElevatorContracts)
            {
                contract.OnDisable();
            }
            data.beforeElevatorContracts.Clear();
            SingletonNoEdit<BeforeElevatorManager>.singleton.ClearContracts();
        }
        else
            data.beforeElevatorContracts = new List<BeforeElevatorContract>();
        
        SingletonMagic<GlobalStatusManager>.singleton.ClearGlobalStatus();
        SingletonScriptableObject<ForgeSettings>.Instance.CleanScytheTransformationTree();
    }

    /// <summary>
    /// Pushes the saved record back into the spawned player after a level change. A currentMaxLife
    /// of 0 means nothing was saved, so the method stops. Otherwise AfterChangeLevel resolves the
    /// IDs first, the base flags are applied, and then each behavior present on the controller is
    /// restored.
    /// </summary>
    public override void ApplySavedPlayerFlag(int playerIndex = 0)
    {
        DeathApData data = GetPlayerData(playerIndex) as DeathApData;
        if (data.playerStatsData.currentMaxLife == 0.0f)
        {
            //No data have been saved about this character, nothing to load
            return;
        }
        data.AfterChangeLevel();

        base.ApplySavedPlayerFlag(0);

        // Requires a spawned player at playerIndex; there is no count check here.
        UserControllableSimple player = PlayerSpawner.SpawnedPlayers[playerIndex];

        AnimaManager animaManager = null;
        if (player.controller.TryGetSpecificBehavior(out animaManager))
        {
            animaManager.AnimaCount = data.anima;
            animaManager.RareAnimaCount = data.rareAnima;
            animaManager.RefreshDisplay();
        }

        ClassicHealthManager healthManager = null;
        if (player.controller.TryGetSpecificBehavior(out healthManager))
        {
            healthManager.CurrentPermanentDamage = data.permanentDamage;
            healthManager.TemporaryHealth = data.temporaryHealthInstance;
            // Restores health to the saved ratio. For example, a ratio of 0.5, max life 200 and
            // current life 140 gives AddHealth(0.5 * 200 - 140) = AddHealth(-40). A ratio of 0 or
            // one equal to the current ratio is skipped.
            if (data.playerStatsData.currentLifeRatio != 0.0f && data.playerStatsData.currentLifeRatio != healthManager.LifeRatio)
                healthManager.AddHealth(data.playerStatsData.currentLifeRatio * healthManager.CurrentMaxLife - healthManager.CurrentLife, false, null);
            healthManager.UpdatePermanentDamage();
            healthManager.RefreshLifeBar(true, true);
        }

        PlayerMeleeFightComponent meleeFightComponent = null;
        if (player.controller.TryGetSpecificBehavior(out meleeFightComponent))
        {
            // The first three slots are equipped with ChangeWeapon. The trash slot is restored
            // separately below, and only when the array has at least four entries.
            for (int i = 0 ; data.weaponInfo != null && i < 3; ++i)
            {
                meleeFightComponent.ChangeWeapon(data.weaponInfo[i], false, -1, true, false);
            }
            if (data.weaponInfo != null && data.weaponInfo.Length >= 4)
            {
                meleeFightComponent.TrashWeapon(data.weaponInfo[3], true);
            }
            
            // If additional slot 1 is empty but slot 2 holds a weapon, the two are swapped. Any
            // exception, such as when weaponInfo is null, is caught and ignored, so the rest of
            // the restore still runs.
            try
            {
                if (data.weaponInfo[1].weaponFlag == null && data.weaponInfo[2].weaponFlag != null)
                    meleeFightComponent.SwapWeapon();
            }
            catch
            {}
        }

        // Hands the saved alternate scythe and transform tree back to ForgeSettings.
        SingletonScriptableObject<ForgeSettings>.Instance.SetAlternativeScythe(data.scytheAlternative);
        SingletonScriptableObject<ForgeSettings>.Instance.ScytheTransformTree = data.scytheTransformTree;

        RestingWeaponBehavior restingWpnBehavior = null;
        if (player.controller.TryGetSpecificBehavior(out restingWpnBehavior))
        {
            restingWpnBehavior.ForceSetRatio(data.restRatio);
        }

        PlayerUIBehavior playerUIBehavior = null;
        if (player.controller.TryGetSpecificBehavior(out playerUIBehavior))
        {
            playerUIBehavior.CurrencyUI.UpdateDisplayOnLevelTransition();
        }

        StatusBehavior statusBehavior = null;
        if (player.controller.TryGetSpecificBehavior(out statusBehavior))
        {
            // Clears current effects before replaying the saved ones, so no effect is registered
            // twice. Entries whose effect did not resolve from its ID are skipped.
            statusBehavior.UnregisterAll();
            if (data.statusList.Count > 0)
            {
                for (int i = 0; i < data.statusList.Count; i++)
                {
                    if (data.statusList[i].savedEffects != null)
                        statusBehavior.RegisterEffect(data.statusList[i].savedEffects, data.statusList[i].remainingTime, null, data.statusList[i].listChances, data.statusList[i].nbStacks, data.statusList[i].shouldExecuteActionsOnPlayerSpawned, data.statusList[i].upgradeIds);
                }
            }
        }

        // The contracts themselves are applied by BeforeElevatorManager.
        SingletonNoEdit<BeforeElevatorManager>.singleton.ApplySavedContracts();
        
        //Loot chances
        if(data.lootChanceSaves !=null)
            data.lootChanceSaves.CopyToCustomEnumerable(ref SingletonNoEdit<RewardManager>.singleton.lootChancesSave);
    }

    /// <summary>
    /// Loads the assets needed by saved status effects before they are applied. It relies on
    /// statusList references that have already been resolved, and entries with a null effect are
    /// skipped. ResourceLoader.LoadMany is called only when at least one dependency is found.
    /// </summary>
    public void PreLoadSaveDependantData(int playerIndex = 0)
    {
        DeathApData data = GetPlayerData(playerIndex) as DeathApData;
        if (CurrentCursesDependencies != null) CurrentCursesDependencies.Clear();
        if (data.statusList.Count > 0)
        {
            List<Magic.Packages.MagicLoading.Runtime.Loading.MagicAsset> dependencies = new List<Magic.Packages.MagicLoading.Runtime.Loading.MagicAsset>();
            for (int i = 0; i < data.statusList.Count; i++)
            {
                if (data.statusList[i].savedEffects != null)
                {
                    dependencies.AddRange(data.statusList[i].savedEffects.MagicAssetsDependencies);
                }
            }
            if (dependencies.Count > 0)
            {
                CurrentCursesDependencies = dependencies;
                SingletonNoEdit<Magic.Packages.MagicLoading.Runtime.Loading.ResourceLoader>.singleton.LoadMany(dependencies, true);
            }
        }
    }

    // Moved to PersistentGameData for new PlayerDatas
    public override void SetCollectibleMax(int playerIndex, int collectibleType, int maxVal)
    {
    }

    // Moved to PersistentGameData for new PlayerDatas
    public override int GetCollectibleMaxCount(int playerIndex, int collectibleType)
    {
        // Always returns -1, since no maximum is kept on this record.
        return -1;
    }
    
    /// <summary>
    /// Adds nothing to any inventory.
    /// </summary>
    public override void AddNewItemInInventory(int playerIndex, BuyableItem b)
    {
    }

    /// <summary>
    /// Runs the base reset and then clears the run-wide systems outside the record: it regenerates
    /// the curse trees, clears the contracts and the forge transform info, and clears the temporary
    /// weapon odds.
    /// </summary>
    public override void ResetAllPlayerData(bool fullReset = false)
    {
        base.ResetAllPlayerData(fullReset);
        SingletonMagic<CursesManager>.singleton.GenerateTrees();
        
        SingletonNoEdit<BeforeElevatorManager>.singleton.ClearContracts();
        SingletonScriptableObject<ForgeSettings>.Instance.ClearTransformWeaponsInfo();
        
        SingletonNoEdit<ContractorManager>.singleton.ClearTemporaryWeaponOdds();
    }
}
