/*
 * Tracks which worker guide entries are unlocked and keeps the quest contracts that unlock them
 * running, restoring both from persistent save data. On Start or ApplySavedData, live quest
 * wrappers are disabled and cleared, the saved entry records and quest wrappers are copied into
 * the manager's own lists, wrappers with missing or invalid data are dropped, and the rest are
 * enabled. CreateContractsFromData then links each configured entry to a save record, creating
 * records where none match, and makes sure a quest wrapper exists for every locked entry, locked
 * additional description and reactivated entry. When a wrapped contract finishes, its wrapper
 * notifies the insight manager and this manager, which marks matching entries fulfilled, drops the
 * wrapper and may raise a completion game run event. A level change triggers a reactivation check.
 */
using System.Collections.Generic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using Sirenix.OdinInspector;
using UnityEngine;

public class WorkerGuideManager : SingletonNoEdit<WorkerGuideManager>
{
    [System.Serializable]
    public class WorkerGuideQuestData : ISaveCallbackReceiver
    {
        /// <summary>
        /// Live contract instance built from the asset; it is serialized with this wrapper so its
        /// progress is saved along with it.
        /// </summary>
        public QuestContract entryQuest;

        /// <summary>
        /// Kept out of serialization; the asset is saved as the string id in save_data and looked
        /// up again in OnAfterLoad.
        /// </summary>
        [System.NonSerialized]
        public QuestContractData data;

        [SerializeField]
        private string save_data;

        public string SaveDataID => save_data;

        /// <summary>
        /// With a null questData, entryQuest also stays null and the wrapper has no contract.
        /// </summary>
        public WorkerGuideQuestData(QuestContractData questData)
        {
            data = questData;
            entryQuest = data?.CreateInstance();
        }

        /// <summary>
        /// Copies only the contract instance; data and save_data keep their default values.
        /// </summary>
        public WorkerGuideQuestData(WorkerGuideQuestData data)
        {
            entryQuest = data.entryQuest;
        }

        /// <summary>
        /// Only unfinished contracts are enabled and listened to, so a contract that was already
        /// fulfilled when loaded does not report completion again.
        /// </summary>
        public void OnEnable()
        {
            if (entryQuest != null && !entryQuest.IsFullfilled)
            {
                entryQuest?.OnEnable();
                entryQuest?.RegisterOnFinishedListener(QuestJustFinished);
            }
        }

        /// <summary>
        /// Uses the same fulfilled check as OnEnable, so removal only happens for contracts that
        /// OnEnable would have registered.
        /// </summary>
        public void OnDisable()
        {
            if (entryQuest != null && !entryQuest.IsFullfilled)
            {
                entryQuest?.RegisterOnFinishedListener(QuestJustFinished, false);
                entryQuest?.OnDisable();
            }
        }

        /// <summary>
        /// Turns the asset reference into a savable id through the save database, then lets the
        /// contract save its own state.
        /// </summary>
        public void OnBeforeSave()
        {
            save_data = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance
                .GetSavableIDFromScriptable(typeof(QuestContractData), data);

            entryQuest?.OnBeforeSave();
        }

        /// <summary>
        /// Resolves the id back to the asset; if this yields null,
        /// CheckIfWorkerGuideQuestAreCorrect later removes the wrapper.
        /// </summary>
        public void OnAfterLoad()
        {
            data = (QuestContractData)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance
                .GetScriptableReferenceFromSavableID(typeof(QuestContractData), save_data);

            entryQuest?.OnAfterLoad();
        }

        /// <summary>
        /// Unregisters first so the callback runs once per registration, then the insight manager
        /// is told before the manager marks entries and removes this wrapper.
        /// </summary>
        private void QuestJustFinished(QuestContract quest)
        {
            quest.RegisterOnFinishedListener(QuestJustFinished, false);
            SingletonNoEdit<WorkerGuideInsightManager>.singleton.OnWorkerGuideQuestFinished(quest);
            SingletonNoEdit<WorkerGuideManager>.singleton.HasFullfiedContract(this);
        }
    }


    /// <summary>
    /// One saved record per guide entry, matched to configuration by group name and the entry's
    /// IsMatchingSaveData.
    /// </summary>
    [System.Serializable]
    public class WorkerGuideEntySaveData
    {
        public string group;
        public string entry;
        public bool unlocked;
        public bool alreadySeen;
        public bool isReactivated;

        public long lastActivRealTime;
        public float lastActivInGameTime;
        public int lastActivRunCounter;

        /// <summary>
        /// One flag per additional description of the entry, by index; CreateContractsFromData pads
        /// it with false when the configuration has more descriptions than were saved.
        /// </summary>
        public List<bool> additionalUnlock = new List<bool>();

        public WorkerGuideEntySaveData(string groupName, string entryName, int additionalCount)
        {
            group = groupName;
            entry = entryName;
            // For example, additionalCount 3 gives three false flags; zero or a negative count
            // leaves the list empty.
            for (int i = 0; i < additionalCount; i++)
            {
                additionalUnlock.Add(false);
            }
        }
    }

    /// <summary>
    /// Container read from PersistentGameData; it forwards save and load callbacks to each non-null
    /// quest wrapper so each converts its asset reference to or from an id.
    /// </summary>
    [System.Serializable]
    public class WorkerGuideSaveData : ISaveCallbackReceiver
    {
        public List<WorkerGuideQuestData> questData = new List<WorkerGuideQuestData>();

        public List<WorkerGuideEntySaveData> entriesData = new List<WorkerGuideEntySaveData>();

        public void OnBeforeSave()
        {
            if (questData != null)
                for (int i = 0; i < questData.Count; i++)
                {
                    questData[i]?.OnBeforeSave();
                }
        }

        public void OnAfterLoad()
        {
            if (questData != null)
                for (int i = 0; i < questData.Count; i++)
                {
                    questData[i]?.OnAfterLoad();
                }
        }
    }

    /// <summary>
    /// Configuration asset listing entry groups; CreateContractsFromData, CheckForReactivation,
    /// HasFullfiedContract and CheckAllFinished all walk it, so it must be assigned before Start.
    /// </summary>
    public WorkerGuideEntriesData data;
    /// <summary>
    /// Working copies filled from save data; records in entriesInstance are handed to entries as
    /// AssociatedSaveData, so changes made through entries land in these objects.
    /// </summary>
    private List<WorkerGuideQuestData> questsInstance = new List<WorkerGuideQuestData>();
    private List<WorkerGuideEntySaveData> entriesInstance = new List<WorkerGuideEntySaveData>();

    /// <summary>
    /// Answers from the first wrapper whose asset matches; returns false when no wrapper tracks
    /// that asset.
    /// </summary>
    internal bool IsQuestFullfield(QuestContractData lockedQuest)
    {
        for (int i = 0; i < questsInstance.Count; i++)
        {
            if (questsInstance[i].data == lockedQuest) return questsInstance[i].entryQuest.IsFullfilled;
        }

        return false;
    }

    public IReadOnlyCollection<WorkerGuideQuestData> Quests => questsInstance;

    public IReadOnlyCollection<WorkerGuideEntySaveData> EntriesInfo => entriesInstance;

    /// <summary>
    /// Reloads from the current save data; unlike Start it still runs CreateContractsFromData when
    /// quest data is null and does not subscribe to level changes.
    /// </summary>
    public void ApplySavedData()
    {
        // Existing wrappers are disabled and cleared first so their listeners are removed before
        // the list is refilled.
        ClearCurrentWorkerGuideSaveData();

        var questData = PersistentGameData.instance.GetCurrentWorkerGuideData()?.questData;
        var entriesData = PersistentGameData.instance.GetCurrentWorkerGuideData()?.entriesData;

        if (questData == null)
            questsInstance = new List<WorkerGuideQuestData>();
        else
        {
            if(questData != null)
                questData.CopyToCustomEnumerable<WorkerGuideQuestData, List<WorkerGuideQuestData>>(ref questsInstance);
            // Validation runs before OnEnable so dropped wrappers never register listeners.
            CheckIfWorkerGuideQuestAreCorrect();
            foreach (var item in questsInstance)
            {
                item.OnEnable();
            }
        }

        if (entriesData == null)
            entriesInstance = new List<WorkerGuideEntySaveData>();
        else if (entriesData != null)
            entriesData.CopyToCustomEnumerable<WorkerGuideEntySaveData, List<WorkerGuideEntySaveData>>(
                ref entriesInstance);

        // Runs after the entry records are copied, so saved records are matched instead of new
        // ones being created.
        CreateContractsFromData();
    }

    /// <summary>
    /// Steps i back after each RemoveAt so the element that shifts into slot i is also checked;
    /// with three wrappers and index 1 invalid, index 1 is removed, i drops to 0, then the loop
    /// checks the former index 2 at index 1.
    /// </summary>
    private void CheckIfWorkerGuideQuestAreCorrect()
    {
        for (int i = 0; i < questsInstance.Count; i++)
        {
            if (questsInstance[i].data == null)
            {
                // Logs only when an id was saved but did not resolve; wrappers with no id are
                // removed without a log.
                if (!string.IsNullOrEmpty(questsInstance[i].SaveDataID))
                {
                    MagicDebug.DebugLogError($"WorkerGuideManager : Remove entry with empty data (save_data = {questsInstance[i].SaveDataID})");
                }
                questsInstance.RemoveAt(i);
                i--;
            }
            else if (questsInstance[i].entryQuest != null && !questsInstance[i].entryQuest.IsDataValid())
            {
                MagicDebug.DebugLogError("WorkerGuideManager : Remove entry with not valid data ()");
                questsInstance.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Returns early with nothing built when there is no save data, and after copying only the
    /// entries when quest data is null; in both cases no level change subscription is made.
    /// </summary>
    void Start()
    {
        ClearCurrentWorkerGuideSaveData();
        var saveData = PersistentGameData.instance.GetCurrentWorkerGuideData();

        if (saveData == null)
            return;

        var questData = saveData.questData;
        var entriesData = saveData.entriesData;

        if (entriesData != null)
            entriesData.CopyToCustomEnumerable<WorkerGuideEntySaveData, List<WorkerGuideEntySaveData>>(
                ref entriesInstance);

        if (questData == null)
            return;

        if(questData != null)
            questData.CopyToCustomEnumerable<WorkerGuideQuestData, List<WorkerGuideQuestData>>(ref questsInstance);

        CheckIfWorkerGuideQuestAreCorrect();
        foreach (var item in questsInstance)
        {
            item.OnEnable();
        }

        CreateContractsFromData();

        if (DALevelManager.singleton)
        {
            // OnDestroy removes this subscription.
            DALevelManager.singleton.onChangeLevel += OnChangeLevel;
        }
    }

    void OnDestroy()
    {
        // Disables every wrapper so none keeps listening to its contract after the manager is
        // gone.
        foreach (var item in questsInstance)
        {
            item.OnDisable();
        }

        if (DALevelManager.singleton)
        {
            DALevelManager.singleton.onChangeLevel -= OnChangeLevel;
        }
    }

    void OnChangeLevel()
    {
        CheckForReactivation();
    }

    /// <summary>
    /// For every configured entry, finds or creates its save record, then makes sure quest wrappers
    /// exist for locked content and for reactivation.
    /// </summary>
    void CreateContractsFromData()
    {
        foreach (var group in data.entriesGroups)
        {
            foreach (var entry in group.entries)
            {
                bool foundEntryAssociated = false;

                //Get current save data for this entry
                entry.AssociatedSaveData = null;
                foundEntryAssociated = false;
                foreach (var item in entriesInstance)
                {
                    // The first record of the same group that the entry accepts is used; the break
                    // ignores any later match.
                    if (item.group == group.groupName && entry.IsMatchingSaveData(item))
                    {
                        foundEntryAssociated = true;

                        // Pads the flags so the record holds one flag per additional description;
                        // a record saved with 1 flag against 3 descriptions ends up with the saved
                        // flag followed by two false flags.
                        while (item.additionalUnlock.Count < entry.additionalDescription.Length)
                        {
                            item.additionalUnlock.Add(false);
                        }

                        // After matching, the stored entry name is replaced with the configured
                        // name.
                        item.entry = entry.entryName;

                        //Set instance
                        entry.AssociatedSaveData = item;

                        break;
                    }
                }

                if (!foundEntryAssociated)
                {
                    // A new record starts locked, unseen and not reactivated, with one false flag
                    // per additional description.
                    var newEntry = new WorkerGuideEntySaveData(group.groupName, entry.entryName, entry.additionalDescription.Length);

                    entriesInstance.Add(newEntry);

                    entry.AssociatedSaveData = newEntry;
                }

                //Add instance of quest contract
                foundEntryAssociated = false;

                if (!entry.IsUnlock())
                {
                    if (entry.lockedQuest == null)
                    {
                        MagicDebug.DebugLogError("There is no quest data for entry " + entry.entryName + " !",
                            data);
                    }
                    else
                    {
                        // Called once before the wrapper check and again only when
                        // CheckQuestInstance reports it created a new wrapper.
                        entry.CheckAndFixUnlockState();

                        if (CheckQuestInstance(entry.lockedQuest)) entry.CheckAndFixUnlockState();
                    }
                }

                for (int i = 0; i < entry.additionalDescription.Length; i++)
                {
                    if (!entry.IsAdditionalInfoUnlock(i))
                    {
                        // Same pattern as the base entry, applied to each locked additional
                        // description by index.
                        entry.CheckAndFixAdditionalInfoUnlockState(i);

                        if (entry.additionalDescription[i].lockedQuest == null)
                        {
                            MagicDebug.DebugLogError(
                                string.Format("There is no quest data for entry {0} at additional description index {1} !",
                                entry.entryName, i), data);
                        }
                        else
                        {
                            if (CheckQuestInstance(entry.additionalDescription[i].lockedQuest))
                                entry.CheckAndFixAdditionalInfoUnlockState(i);
                        }
                    }
                }

                foundEntryAssociated = false;

                // Entries whose saved state marks them reactivated get their activation contract
                // back on load.
                if (entry.IsReactivated())
                {
                    CreateReactivationContract(entry);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when it had to create, add and enable a new wrapper; returns false when a
    /// tracked wrapper already wraps that asset.
    /// </summary>
    bool CheckQuestInstance(QuestContractData quest)
    {
        bool instanceFound = false;
        foreach (var item2 in questsInstance)
        {
            if (item2.data == quest)
            {
                instanceFound = true;
                break;
            }
        }

        if (!instanceFound)
        {
            WorkerGuideQuestData data = new WorkerGuideQuestData(quest);
            questsInstance.Add(data);
            data.OnEnable();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Works like CheckQuestInstance for the activation quest but returns nothing; when no
    /// activation quest is configured it logs and does nothing.
    /// </summary>
    void CreateReactivationContract(WorkerGuideEntriesData.WorkerGuideEntry entry)
    {
        if (entry.activationQuest == null)
        {
            MagicDebug.DebugLogError(
                "There is no activation quest data for entry " + entry.entryName + " !",
                data);
            return;
        }

        bool instanceFound = false;
        foreach (var item2 in questsInstance)
        {
            if (item2.data == entry.activationQuest)
            {
                instanceFound = true;
                break;
            }
        }

        if (!instanceFound)
        {
            WorkerGuideQuestData data = new WorkerGuideQuestData(entry.activationQuest);
            questsInstance.Add(data);
            data.OnEnable();
        }
    }

    /// <summary>
    /// Each entry's AssociatedSaveData must already be set by CreateContractsFromData; the flag is
    /// stored before the contract is created so a reload recreates it.
    /// </summary>
    public void CheckForReactivation()
    {
        foreach (var group in data.entriesGroups)
        {
            foreach (var entry in group.entries)
            {
                if (entry.NeedReactivation())
                {
                    entry.AssociatedSaveData.isReactivated = true;
                    CreateReactivationContract(entry);
                }
            }
        }
    }

    /// <summary>
    /// Matches by asset, so one finished quest can unlock several entries and additional
    /// descriptions; List.Remove on a wrapper that is already gone just returns false.
    /// </summary>
    public void HasFullfiedContract(WorkerGuideQuestData questInstance)
    {
        foreach (var group in data.entriesGroups)
        {
            foreach (var entry in group.entries)
            {
                // Check base descriptions
                if (!entry.IsUnlock() && entry.lockedQuest == questInstance.data)
                {
                    entry.SetAsFullfield();
                    RemoveFinishedQuestInstance(questInstance);
                }

                // Check additional descriptions
                if (entry.additionalDescription != null && entry.additionalDescription.Length > 0)
                {
                    for (int i = 0; i < entry.additionalDescription.Length; i++)
                    {
                        if (entry.additionalDescription[i].lockedQuest == questInstance.data && !entry.IsAdditionalInfoUnlock(i))
                        {
                            entry.SetAdditionalInfoFullfield(i);
                            RemoveFinishedQuestInstance(questInstance);
                        }
                    }
                }
            }
        }

        CheckAllFinished();
    }

    /// <summary>
    /// Returns the current description of the contract wrapping that asset, or an empty string when
    /// no wrapper tracks it.
    /// </summary>
    public string GetQuestContractLockKey(QuestContractData contractData)
    {
        foreach (var questData in questsInstance)
        {
            if (questData.data == contractData) return questData.entryQuest.GetCurrentDescription();
        }

        return "";
    }

    /// <summary>
    /// Looks only at each entry's IsUnlock, not at additional descriptions, and stops at the first
    /// locked entry; the event is sent on every call made while all entries are unlocked.
    /// </summary>
    public void CheckAllFinished()
    {
        bool allFinished = true;
        foreach (var group in data.entriesGroups)
        {
            foreach (var entry in group.entries)
            {
                if (!entry.IsUnlock())
                {
                    allFinished = false;
                    break;
                }
            }
            if (!allFinished)
            {
                break;
            }
        }
        if (allFinished)
        {
            GameRunEvent completeCodex = new AllCodexEntriesGameRunEvent(0);
            SingletonNoEdit<GameRunManager>.singleton.SendGameRunEvent(completeCodex);
        }
    }

    public void RemoveFinishedQuestInstance(WorkerGuideQuestData questData)
    {
        questsInstance.Remove(questData);
    }

    void ClearCurrentWorkerGuideSaveData()
    {
        if (questsInstance == null)
            return;

        foreach (var item in questsInstance)
        {
            // Disables before clearing so no removed wrapper keeps a listener on its contract.
            item.OnDisable();
        }
        questsInstance.Clear();
    }

}
