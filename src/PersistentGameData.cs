/*
 * Keeps the game's saved progress (contracts, unlocks, difficulty, statistics, run scenarios and
 * more) in one AllData object and moves it between the manager singletons and the current save
 * slot. FillDataToSave copies live state from each manager into allData and hands that object to
 * the slot's DA_GameplayDatasSave. ApplyLoadedData takes the slot's object back and asks each
 * manager to reapply its part. Around serialization, AllData's OnBeforeSave and OnAfterLoad
 * forward the same callbacks to its nested save objects and convert Flag lists to and from string
 * ID lists through ScriptableSaveDatabase. Getters expose the current pieces to other code, and
 * Init registers the static instance.
 */
using System;
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;
using Rewired;

/// <summary>
/// Implements ISaved; allData is not serialized with this object itself but reaches the save
/// through the slot's persistantData field.
/// </summary>
public class PersistentGameData : ISaved
{
    /// <summary>
    /// Replaced wholesale by ResetData and ApplyLoadedData, so code holding an earlier AllData or
    /// one of its lists can be left with an object that is no longer current.
    /// </summary>
    [NonSerialized] public PersistentGameData.AllData allData = new PersistentGameData.AllData();
    /// <summary>
    /// Set only by Init; the AllData constructor checks it to decide whether to initialise
    /// collectibles itself.
    /// </summary>
    public static PersistentGameData instance;

    /// <summary>
    /// Container written into the save slot; fields marked NonSerialized live only in memory and
    /// are mirrored by the save_ fields, which OnBeforeSave fills and OnAfterLoad reads back.
    /// </summary>
    [Serializable]
    public class AllData : ISaveCallbackReceiver
    {
        public bool beginFistRun;
        public List<Contract> contracts;
        public List<SelectableDialogInstance> dialogQuests;
        public List<NPCSpotSave> npcSpots;
        public float playTime;
        public int runCount;
        public int runSucceed;

        public HashSet<int> genericEventsReceived;

        /// <summary>
        /// Live Flag references; they reach the save only through save_unlockedItems.
        /// </summary>
        [NonSerialized] public List<Flag> unlockedItems;

        public List<string> unlockedCurses;
        /// <summary>
        /// IDs of unlockedItems produced by ScriptableSaveDatabase in OnBeforeSave and turned back
        /// into Flags in OnAfterLoad.
        /// </summary>
        [SerializeField] List<string> save_unlockedItems;

        public PlayerData.CollectibleInfo collectibles;
        public StatisticsData statisticsData;
        public WorkerGuideManager.WorkerGuideSaveData workerGuideDatas;
        public List<ContractorManager.WeaponOddsModifer> weaponOddsModifiers;

        public List<QuestContract> difficultyQuests;
        public List<DifficultySystemManager.DifficultySaveData> difficultySaveData;

        public List<string> diffQuestToApplyEffectOnSpawn;
        public List<int> easyModeEffectsIDsToApplyEffectOnSpawn;
        public EasyModeSave easyModeSave;
        public bool easyModeEnabled;
        public int currentDifficultyIndex;

        public SoulCounterManager.Save soulCounterSave;

        public List<RenovatorContract> renovatorContracts;
        public List<RenovatorManager.ForcedRenovatorObject> forcedRenovatorObjects;

        [NonSerialized] public Flag beforeElevatorCurrentGiftWeapon;
        [NonSerialized] public List<Flag> beforeElevatorWeaponGifts;

        /// <summary>
        /// Saved IDs for beforeElevatorWeaponGifts, converted in the same two callbacks as
        /// save_unlockedItems.
        /// </summary>
        [SerializeField] List<string> save_beforeElevatorWeaponGifts;
        /// <summary>
        /// Holds an empty string when beforeElevatorCurrentGiftWeapon was null at save time.
        /// </summary>
        [SerializeField] string save_beforeElevatorCurrentGiftWeapon;

        public bool hasBeattenWarBoss;
        public bool hasBeattenTimeBoss;
        public bool hasSeenNormalEnding;
        public bool hasSeenSpecialEnding;

        public PermanentUpgradesManager.PermanentUpgradesPlayerData permanentUpgradesSave;

        public RunScenario currentRunScenario;
        public List<string> alreadyDoneScenariosGuid;

        public List<WeaponOddsModelerSave> weaponOddsModelerSaves;
        public List<ChunkOddsSave> chunkOddsModelerSaves;

        public List<ContractorInsightManager.ContractAdvanceInfo> contractorInsightAdvanceSave;
        public List<ContractorInsightManager.ContractorInsightInfo> contractorInsightInfoSave;

        /// <summary>
        /// Gives every list and sub-object an empty starting value except easyModeSave,
        /// soulCounterSave, currentRunScenario and the two contractor insight lists, which stay
        /// null until FillDataToSave or a load sets them; the callbacks null-check the ones they
        /// touch.
        /// </summary>
        public AllData()
        {
            contracts = new List<Contract>();
            dialogQuests = new List<SelectableDialogInstance>();
            npcSpots = new List<NPCSpotSave>();

            genericEventsReceived = new HashSet<int>();
            collectibles = new PlayerData.CollectibleInfo();
            workerGuideDatas = new WorkerGuideManager.WorkerGuideSaveData();

            weaponOddsModifiers = new List<ContractorManager.WeaponOddsModifer>();
            unlockedItems = new List<Flag>();
            statisticsData = new StatisticsData();
            difficultyQuests = new List<QuestContract>();
            difficultySaveData = new List<DifficultySystemManager.DifficultySaveData>();
            diffQuestToApplyEffectOnSpawn = new List<string>();
            easyModeEffectsIDsToApplyEffectOnSpawn = new List<int>();
            unlockedCurses = new List<string>();
            renovatorContracts = new List<RenovatorContract>();
            forcedRenovatorObjects = new List<RenovatorManager.ForcedRenovatorObject>();
            beforeElevatorWeaponGifts = new List<Flag>();
            permanentUpgradesSave = new PermanentUpgradesManager.PermanentUpgradesPlayerData();
            alreadyDoneScenariosGuid = new List<string>();
            weaponOddsModelerSaves = new();
            chunkOddsModelerSaves = new();

            // When an instance is already registered, as after ResetData, collectibles are
            // initialised here; for an AllData built by the field initializer before the first
            // Init, Init does it instead.
            if (PersistentGameData.instance != null)
                collectibles.Init();
        }

        /// <summary>
        /// Runs after deserialization: forwards OnAfterLoad to each nested saved object that
        /// exists, then rebuilds the in-memory Flag fields from their saved IDs. Nested lists and
        /// objects are null-checked and skipped when absent.
        /// </summary>
        public void OnAfterLoad()
        {
            if (contracts != null)
                for (var index = 0; index < contracts.Count; ++index)
                    contracts[index].OnAfterLoad();

            if (dialogQuests != null)
                for (var index = 0; index < dialogQuests.Count; ++index)
                    ((DialogInstance)dialogQuests[index]).OnAfterLoad();

            if (npcSpots != null)
                for (var index = 0; index < npcSpots.Count; ++index)
                    npcSpots[index].OnAfterLoad();

            if (weaponOddsModifiers != null)
                for (var index = 0; index < weaponOddsModifiers.Count; ++index)
                    weaponOddsModifiers[index].OnAfterLoad();

            if (difficultyQuests != null)
                for (var index = 0; index < difficultyQuests.Count; ++index)
                    difficultyQuests[index].OnAfterLoad();

            if (difficultySaveData != null)
                for (int i = 0; i < difficultySaveData.Count; i++)
                    difficultySaveData[i].OnAfterLoad();

            if (easyModeSave != null)
                easyModeSave.OnAfterLoad();

            if (statisticsData != null)
                statisticsData.OnAfterLoad();

            if (soulCounterSave != null)
            {
                // questsSave itself is used without a check, so a non-null soulCounterSave must
                // carry a list.
                for (int i = 0; i < soulCounterSave.questsSave.Count; i++)
                    soulCounterSave.questsSave[i].OnAfterLoad();
            }

            if (renovatorContracts != null)
            {
                for (int i = 0; i < renovatorContracts.Count; i++)
                    renovatorContracts[i].OnAfterLoad();
            }

            if (forcedRenovatorObjects != null)
            {
                for (int i = 0; i < forcedRenovatorObjects.Count; i++)
                    forcedRenovatorObjects[i].OnAfterLoad();
            }

            if (currentRunScenario != null)
                currentRunScenario.OnAfterLoad();

            if (contractorInsightInfoSave != null)
            {
                for (int i = 0; i < contractorInsightInfoSave.Count; i++)
                    contractorInsightInfoSave[i].OnAfterLoad();
            }

            if (weaponOddsModelerSaves != null)
            {
                for (int i = 0; i < weaponOddsModelerSaves.Count; i++)
                    weaponOddsModelerSaves[i].OnAfterLoad();
            }

            if (chunkOddsModelerSaves != null)
            {
                for (int i = 0; i < chunkOddsModelerSaves.Count; i++)
                    chunkOddsModelerSaves[i].OnAfterLoad();
            }

            // CLasses that are not ISaveCallbackReceiver
            SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferencesFromSavableIDList<Flag>(typeof(Flag), save_unlockedItems, true, ref unlockedItems);
            // Same mapping as the unlockedItems line above: saved string IDs are resolved to Flag
            // assets through the database and written into the ref list.
            SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferencesFromSavableIDList<Flag>(typeof(Flag), save_beforeElevatorWeaponGifts, true, ref beforeElevatorWeaponGifts);
            // A single ID is resolved the same way and the result cast to Flag.
            beforeElevatorCurrentGiftWeapon = (Flag)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(Flag), save_beforeElevatorCurrentGiftWeapon);

            // workerGuideDatas can be missing from an older save, so it is null-checked like the other fields.
            if (workerGuideDatas != null)
                workerGuideDatas.OnAfterLoad();
        }

        /// <summary>
        /// Runs before serialization and mirrors OnAfterLoad: nested objects prepare themselves
        /// first, then the Flag fields are converted into the save_ ID fields that are actually
        /// written. The first four lists are used without null checks, so they must be set; the
        /// constructor sets them.
        /// </summary>
        public void OnBeforeSave()
        {
            for (int i = 0; i < contracts.Count; i++)
                contracts[i].OnBeforeSave();
            for (int i = 0; i < dialogQuests.Count; i++)
                ((DialogInstance)dialogQuests[i]).OnBeforeSave();
            for (int i = 0; i < npcSpots.Count; i++)
                npcSpots[i].OnBeforeSave();
            for (int i = 0; i < weaponOddsModifiers.Count; i++)
                weaponOddsModifiers[i].OnBeforeSave();

            if (difficultyQuests != null)
                for (int i = 0; i < difficultyQuests.Count; i++)
                    difficultyQuests[i].OnBeforeSave();

            if (difficultySaveData != null)
                for (int i = 0; i < difficultySaveData.Count; i++)
                    difficultySaveData[i].OnBeforeSave();

            if (easyModeSave != null)
                easyModeSave.OnBeforeSave();

            if (statisticsData != null)
                statisticsData.OnBeforeSave();


            if (soulCounterSave != null)
            {
                for (int i = 0; i < soulCounterSave.questsSave.Count; i++)
                    soulCounterSave.questsSave[i].OnBeforeSave();
            }

            if (renovatorContracts != null)
            {
                for (int i = 0; i < renovatorContracts.Count; i++)
                    renovatorContracts[i].OnBeforeSave();
            }

            if (forcedRenovatorObjects != null)
            {
                for (int i = 0; i < forcedRenovatorObjects.Count; i++)
                    forcedRenovatorObjects[i].OnBeforeSave();
            }

            if (currentRunScenario != null)
                currentRunScenario.OnBeforeSave();

            if (contractorInsightInfoSave != null)
            {
                for (int i = 0; i < contractorInsightInfoSave.Count; i++)
                    contractorInsightInfoSave[i].OnBeforeSave();
            }

            if (weaponOddsModelerSaves != null)
            {
                for (int i = 0; i < weaponOddsModelerSaves.Count; i++)
                    weaponOddsModelerSaves[i].OnBeforeSave();
            }

            if (chunkOddsModelerSaves != null)
            {
                for (int i = 0; i < chunkOddsModelerSaves.Count; i++)
                    chunkOddsModelerSaves[i].OnBeforeSave();
            }

            // CLasses that are not ISaveCallbackReceiver
            SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDsFromScriptableList<Flag>(typeof(Flag), unlockedItems, ref save_unlockedItems, true);
            SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDsFromScriptableList<Flag>(typeof(Flag), beforeElevatorWeaponGifts, ref save_beforeElevatorWeaponGifts, true);
            // A missing gift weapon is stored as an empty string instead of asking the database
            // for an ID.
            save_beforeElevatorCurrentGiftWeapon = beforeElevatorCurrentGiftWeapon != null ? SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(Flag), beforeElevatorCurrentGiftWeapon) : "";

            // Not null-checked, unlike the load side; FillDataToSave creates workerGuideDatas when
            // it is missing before writing to it.
            workerGuideDatas.OnBeforeSave();
        }
    }

    /// <summary>
    /// Registers this object as the static instance and initialises the collectibles of the current
    /// allData; later AllData replacements see the instance and do that step in their constructor.
    /// </summary>
    public void Init()
    {
        PersistentGameData.instance = this;

        this.allData.collectibles.Init();
    }

    /// <summary>
    /// Discards all progress by swapping in a fresh AllData; the slot's persistantData keeps the
    /// old object until FillDataToSave assigns the new one.
    /// </summary>
    public void ResetData()
    {
        allData = new AllData();
    }

    /// <summary>
    /// These getters hand out the live collections inside allData typed as read-only, not copies,
    /// and return null when allData is null, as after loading a slot whose persistantData is null.
    /// </summary>
    public IReadOnlyCollection<Contract> GetCurrentContracts()
    {
        return allData?.contracts;
    }

    public IReadOnlyCollection<SelectableDialogInstance> GetDialogQuests()
    {
        return allData?.dialogQuests;
    }

    public IReadOnlyCollection<NPCSpotSave> GetNPCSpots()
    {
        return allData?.npcSpots;
    }

    public WorkerGuideManager.WorkerGuideSaveData GetCurrentWorkerGuideData()
    {
        return allData?.workerGuideDatas;
    }

    public IReadOnlyCollection<int> GetCurrentGenericEventsReceived()
    {
        return allData?.genericEventsReceived;
    }

    public IReadOnlyCollection<ContractorManager.WeaponOddsModifer> GetCurrentWeaponsOddsModifiers()
    {
        return allData?.weaponOddsModifiers;
    }

    public IReadOnlyCollection<QuestContract> GetCurrentDifficultyQuests()
    {
        return allData?.difficultyQuests;
    }

    public IReadOnlyCollection<DifficultySystemManager.DifficultySaveData> GetDifficultiesSaved()
    {
        return allData?.difficultySaveData;
    }

    public IReadOnlyCollection<string> GetDiffQuestsToApplyEffect()
    {
        return allData?.diffQuestToApplyEffectOnSpawn;
    }

    public IReadOnlyCollection<int> GetEasyModeEffectsIDsToApplyEffect()
    {
        return allData?.easyModeEffectsIDsToApplyEffectOnSpawn;
    }

    public IReadOnlyCollection<Flag> GetAllUnlockedItems()
    {
        return allData?.unlockedItems;
    }

    public IReadOnlyCollection<string> GetAllUnlockedCurses()
    {
        return allData?.unlockedCurses;
    }

    public StatisticsData GetStatistics()
    {
        return allData?.statisticsData;
    }

    public SoulCounterManager.Save GetSoulCounterSave()
    {
        return allData?.soulCounterSave;
    }

    public IReadOnlyCollection<RenovatorContract> GetCurrentRenovatorContracts()
    {
        return allData?.renovatorContracts;
    }

    public IReadOnlyCollection<RenovatorManager.ForcedRenovatorObject> GetCurrentForcedRenovatorObjects()
    {
        return allData?.forcedRenovatorObjects;
    }

    public IReadOnlyCollection<Flag> GetBeforeElevatorWeaponGifts()
    {
        return allData?.beforeElevatorWeaponGifts;
    }

    public EasyModeSave GetEasyModeSave()
    {
        return allData?.easyModeSave;
    }

    public PermanentUpgradesManager.PermanentUpgradesPlayerData GetPermanentUpgradesSave()
    {
        return allData?.permanentUpgradesSave;
    }

    /// <summary>
    /// Unlike the other collection getters, returns the List itself, so callers can change the
    /// saved scenario GUIDs directly.
    /// </summary>
    public List<string> GetDoneRunScenarios()
    {
        return allData?.alreadyDoneScenariosGuid;
    }

    public RunScenario GetCurrentRunScenario()
    {
        return allData?.currentRunScenario;
    }
    
    /// <summary>
    /// Null until FillDataToSave finds ContractAdvances non-null or a load supplies the list.
    /// </summary>
    public IReadOnlyCollection<ContractorInsightManager.ContractAdvanceInfo> GetContractorInsightAdvanceSave()
    {
        return allData?.contractorInsightAdvanceSave;
    }
    
    public IReadOnlyCollection<ContractorInsightManager.ContractorInsightInfo> GetContractorInsightInfoSave()
    {
        return allData?.contractorInsightInfoSave;
    }

    /// <summary>
    /// Gathers live state from the manager singletons into allData and attaches it to the current
    /// slot. CopyToCustomEnumerable writes through ref into the existing allData fields, and
    /// allData itself is not reassigned here. Requires the saved data to be a MultiSlotSavedData
    /// with a current DA_GameplayDatasSave.
    /// </summary>
    public void FillDataToSave()
    {
        DA_GameplayDatasSave datas = (SaveManager.GetAllSavedData() as MultiSlotSavedData).GetCurrentSlotData<DA_GameplayDatasSave>();

        // Each of these calls copies one manager collection into the matching allData field
        // through ref.
        SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunEventListenerMaster>.singleton.GenericEventsReceived.CopyToCustomEnumerable(ref allData.genericEventsReceived);
        SingletonNoEdit<ContractorManager>.singleton.Contracts.CopyToCustomEnumerable(ref allData.contracts);
        SingletonNoEdit<ContractorManager>.singleton.WeaponsOdds.CopyToCustomEnumerable(ref allData.weaponOddsModifiers);
        SingletonNoEdit<DialogManager>.singleton.CurrentDialogs.CopyToCustomEnumerable(ref allData.dialogQuests);
        SingletonNoEdit<ObjectSpotManager>.singleton.NPCSpots.CopyToCustomEnumerable(ref allData.npcSpots);
        SingletonNoEdit<UnlockedItemManager>.singleton.AllUnlockedItems.CopyToCustomEnumerable(ref allData.unlockedItems);
        SingletonNoEdit<UnlockedItemManager>.singleton.AllUnlockedCurses.CopyToCustomEnumerable(ref allData.unlockedCurses);
        SingletonNoEdit<DifficultySystemManager>.singleton.currentDifficultyQuests.CopyToCustomEnumerable(ref allData.difficultyQuests);
        SingletonNoEdit<DifficultySystemManager>.singleton.difficultySaveDatas.CopyToCustomEnumerable(ref allData.difficultySaveData);
        SingletonNoEdit<DifficultySystemManager>.singleton.nextQuestActionsToExecuteGuids.CopyToCustomEnumerable(ref allData.diffQuestToApplyEffectOnSpawn);
        SingletonNoEdit<DifficultySystemManager>.singleton.nextEasyModeEffectsToExecute.CopyToCustomEnumerable(ref allData.easyModeEffectsIDsToApplyEffectOnSpawn);
        allData.easyModeSave = SingletonNoEdit<DifficultySystemManager>.singleton.easyModeSave.Copy();
        allData.soulCounterSave = new SoulCounterManager.Save(SingletonNoEdit<SoulCounterManager>.singleton.save);

        // Only workerGuideDatas is re-created here, because the next two lines write into its
        // sub-lists by ref.
        if (allData.workerGuideDatas == null)
            allData.workerGuideDatas = new WorkerGuideManager.WorkerGuideSaveData();

        SingletonNoEdit<WorkerGuideManager>.singleton.Quests.CopyToCustomEnumerable(ref allData.workerGuideDatas.questData);
        SingletonNoEdit<WorkerGuideManager>.singleton.EntriesInfo.CopyToCustomEnumerable(ref allData.workerGuideDatas.entriesData);

        SingletonNoEdit<RenovatorManager>.singleton.RenovatorContracts.CopyToCustomEnumerable(ref allData.renovatorContracts);
        SingletonNoEdit<RenovatorManager>.singleton.ForcedRenovator.CopyToCustomEnumerable(ref allData.forcedRenovatorObjects);

        // statisticsData is not assigned in this method; this manager call is the only statistics
        // step here.
        SingletonNoEdit<SavedStatisticsManager>.singleton.FillToPermanentData();

        // Kept as a direct Flag reference; OnBeforeSave turns it into an ID.
        allData.beforeElevatorCurrentGiftWeapon = SingletonNoEdit<BeforeElevatorManager>.singleton.CurrentGiftedWeapon;
        SingletonNoEdit<BeforeElevatorManager>.singleton.WeaponGiftList.CopyToCustomEnumerable(ref allData.beforeElevatorWeaponGifts);

        // permanentUpgradesSave is likewise not assigned here; the permanent upgrades manager is
        // only asked to fill its own data.
        SingletonMagic<PermanentUpgradesManager>.singleton.FillDataToSave();

        // Null when the manager has no current scenario, which OnBeforeSave and OnAfterLoad
        // tolerate.
        allData.currentRunScenario = SingletonNoEdit<RunModelerManager>.singleton.currentRunScenario?.Copy();
        // If the manager's list is null, the previously saved GUIDs are left untouched rather than
        // cleared.
        if (SingletonNoEdit<RunModelerManager>.singleton.alreadyDoneScenarios != null)
            SingletonNoEdit<RunModelerManager>.singleton.alreadyDoneScenarios.CopyToCustomEnumerable(ref allData.alreadyDoneScenariosGuid);

        SingletonNoEdit<RunModelerManager>.singleton.weaponOddsModeler.allWeaponOddsSave.CopyToCustomEnumerable(ref allData.weaponOddsModelerSaves);
        // Only the dictionary's values are saved, in the dictionary's enumeration order.
        SingletonNoEdit<RunModelerManager>.singleton.chunkOddsModeler.chunkOddsSave.Values.CopyToCustomEnumerable(ref allData.chunkOddsModelerSaves);

        // As with the scenario GUIDs, a null source leaves the earlier saved list in place; the
        // same holds for ContractAdvances below.
        if (SingletonNoEdit<ContractorInsightManager>.singleton.ContractorInfos != null)
            SingletonNoEdit<ContractorInsightManager>.singleton.ContractorInfos.CopyToCustomEnumerable(ref allData.contractorInsightInfoSave);

        if (SingletonNoEdit<ContractorInsightManager>.singleton.ContractAdvances != null)
            SingletonNoEdit<ContractorInsightManager>.singleton.ContractAdvances.CopyToCustomEnumerable(ref allData.contractorInsightAdvanceSave);

        // The slot receives this same AllData reference, so later changes to allData also appear
        // in the slot's data.
        datas.persistantData = allData;
    }

    /// <summary>
    /// Replaces allData with the slot's object, then tells each manager to reapply its saved state.
    /// allData is assigned before any manager is called, so the getters above already return the
    /// loaded data during those calls.
    /// </summary>
    public void ApplyLoadedData()
    {
        DA_GameplayDatasSave datas = (SaveManager.GetAllSavedData() as MultiSlotSavedData).GetCurrentSlotData<DA_GameplayDatasSave>();

        this.allData = datas.persistantData;
        SingletonNoEdit<UnlockedItemManager>.singleton.ApplySavedUnlockedItems();
        SingletonNoEdit<DialogManager>.singleton.ApplySavedDialogQuests();
        SingletonNoEdit<ContractorManager>.singleton.ApplySavedContractorData();
        SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunEventListenerMaster>.singleton.ApplySavedData();
        SingletonNoEdit<WorkerGuideManager>.singleton.ApplySavedData();
        SingletonNoEdit<ObjectSpotManager>.singleton.ApplySavedNPCSpots();
        SingletonNoEdit<DifficultySystemManager>.singleton.ApplySavedData();
        SingletonNoEdit<SavedStatisticsManager>.singleton.ApplySavedData();
        SingletonNoEdit<SoulCounterManager>.singleton.ApplySavedData();
        SingletonNoEdit<RenovatorManager>.singleton.ApplySavedContractorData();
        SingletonNoEdit<BeforeElevatorManager>.singleton.ApplySavedWeaponGift();
        SingletonMagic<PermanentUpgradesManager>.singleton.ApplyLoadedData();
        SingletonNoEdit<RunModelerManager>.singleton.ApplySavedData();
    }
}
