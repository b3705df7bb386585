/*
 * Holds the saved runtime state of a spot: whether it was enabled last time, and live copies of
 * its disabling quest groups. The data reference is not serialized. OnBeforeSave stores its
 * savable ID and OnAfterLoad resolves it back, so Data is null after deserialization until
 * OnAfterLoad runs. Saved group i mirrors data group i, and consumption and new-run resets rely on
 * that to rebuild quests from the matching quest data.
 */
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NPCSpotSave : ISaveCallbackReceiver
{
    [System.NonSerialized] private ObjectSpotData data;
    [SerializeField] private string save_data;
    public ObjectSpotData Data => data;
    public string SaveDataID => save_data;
    /// <summary>
    /// Written by SpawnCurrentObject and read by the IsMandatory check of other spots.
    /// </summary>
    [SerializeField] public bool wasEnableLastTime = true;
    
    [SerializeField] public List<DisableQuest> questsDisablingSpot = new List<DisableQuest>();
    
    /// <summary>
    /// Each data group becomes a DisableQuest with its own contract instances, kept in the same
    /// order.
    /// </summary>
    public NPCSpotSave(ObjectSpotData data)
    {
        this.data = data;
        foreach (ObjectSpotData.DisableQuest disableQuest in data.questsDisablingSpot)
            questsDisablingSpot.Add(new DisableQuest(disableQuest.behavior, disableQuest.quests));
    }

    public virtual void OnEnable()
    {
        foreach (DisableQuest disableQuest in questsDisablingSpot)
            disableQuest.EnableQuests(true);

        DA_GameRunManager.singleton.RegisterOnGameRunState(OnGameRunStateChanged, true);
    }

    public virtual void OnDisable()
    {
        foreach (DisableQuest disableQuest in questsDisablingSpot)
            disableQuest.EnableQuests(false);

        DA_GameRunManager.singleton.RegisterOnGameRunState(OnGameRunStateChanged, false);
    }

    /// <summary>
    /// Decides whether this spot must be enabled because of the spots listed in
    /// automaticallyEnableIfWereDisabledLastTime. Under OR, any listed spot that was disabled last
    /// time returns true, and otherwise the result is false. Under AND, any listed spot that was
    /// enabled last time returns false, and otherwise the result is true. For example, AND with two
    /// listed spots that were both disabled gives true, and an empty list gives false.
    /// </summary>
    public bool IsMandatory()
    {
        if (data.automaticallyEnableIfWereDisabledLastTime.Count == 0) return false;

        foreach (NPCSpotData spotData in data.automaticallyEnableIfWereDisabledLastTime)
        {
            var spotEnabled = SingletonNoEdit<ObjectSpotManager>.singleton.GetSpotSave(spotData).wasEnableLastTime;

            switch (this.data.enableBehavior)
            {
                case ObjectSpotData.EBehavior.OR:
                    if (!spotEnabled)
                        return true;
                    break;
                case ObjectSpotData.EBehavior.AND:
                    if (spotEnabled)
                        return false;
                    break;
                default:
                    break;
            }
        }

        // Reached only when the loop did not return: the result is false for OR and true for AND.
        return this.data.enableBehavior != ObjectSpotData.EBehavior.OR;
    }

    public bool HasDisablingEventValid()
    {
        foreach (DisableQuest disableQuest in questsDisablingSpot)
        {
            if (disableQuest.IsFullfilled())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only the first fulfilled group by index is consumed, so if two groups are fulfilled, the
    /// second stays fulfilled for a later start. The loop stops at the shorter of the saved and
    /// data lists so that index i pairs entries from both.
    /// </summary>
    public void ConsumeFirstDisablingEvent()
    {
        for (int i = 0; i < questsDisablingSpot.Count && i < data.questsDisablingSpot.Count; i++)
        {
            var disableQuest = questsDisablingSpot[i];
            if (disableQuest.IsFullfilled())
            {
                disableQuest.OnConsume(data.questsDisablingSpot[i].quests);
                break;
            }
        }
    }

    #region System Event Callbacks

    private void OnGameRunStateChanged(GameRunManager.EGameRunState prevState, GameRunManager.EGameRunState newState)
    {
        // Only new or loaded runs reset groups, and DisableQuest.OnNewRun ignores any group not
        // set to RESET_ON_NEW_RUN.
        if(newState == GameRunManager.EGameRunState.NEW_RUN || newState == GameRunManager.EGameRunState.LOAD_RUN)
        {
            for (int i = 0; i < questsDisablingSpot.Count && i < data.questsDisablingSpot.Count; i++)
            {
                questsDisablingSpot[i].OnNewRun(data.questsDisablingSpot[i].quests);
            }
        }
    }

    #endregion
    #region ISaveCallbackReceiver implementation

    public virtual void OnAfterLoad()
    {
        if (questsDisablingSpot !=  null)
        {
            for (int i = 0; i < questsDisablingSpot.Count; i++)
            {
                questsDisablingSpot[i].OnAfterLoad();
            }
        }

        data = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(ObjectSpotData), this.save_data) as ObjectSpotData;
    }

    public virtual void OnBeforeSave()
    {
        if (questsDisablingSpot != null)
        {
            for (int i = 0; i < questsDisablingSpot.Count; i++)
            {
                questsDisablingSpot[i].OnBeforeSave();
            }
        }

        this.save_data = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(ObjectSpotData), data);
    }
    #endregion
    [System.Serializable]
    public class DisableQuest : ISaveCallbackReceiver
    {
        public ObjectSpotData.DisableQuest.EBehavior behavior;
        public List<QuestContract> quests = new List<QuestContract>();
        
        public DisableQuest(ObjectSpotData.DisableQuest.EBehavior behavior, List<QuestContractData> questsData)
        {
            this.behavior = behavior;

            CreateQuests(questsData);
        }

        /// <summary>
        /// Existing contracts are disabled before being dropped, then one new instance is created
        /// per quest data. The new instances are left for the caller to enable.
        /// </summary>
        public void CreateQuests(List<QuestContractData> questsData)
        {
            EnableQuests(false);
            quests.Clear();
            foreach (QuestContractData questData in questsData)
                quests.Add(questData.CreateInstance());
        }

        public void EnableQuests(bool enable)
        {
            if (enable)
            {
                foreach (QuestContract quest in quests)
                    quest.OnEnable();
            }
            else
            {
                foreach (QuestContract quest in quests)
                    quest.OnDisable();
            }
        }

        /// <summary>
        /// Rebuilds and re-enables the group's quests so their progress restarts on every new or
        /// loaded run; groups with other behaviours keep their progress.
        /// </summary>
        public void OnNewRun(List<QuestContractData> questsData)
        {
            if (behavior == ObjectSpotData.DisableQuest.EBehavior.RESET_ON_NEW_RUN)
            {
                EnableQuests(false);
                quests.Clear();
                CreateQuests(questsData);
                EnableQuests(true);
            }
        }

        /// <summary>
        /// Does nothing unless the group is fulfilled. RESET_ON_CONSUME rebuilds fresh quests so
        /// the group can disable the spot again later. ONCE empties the list, and since an empty
        /// group never counts as fulfilled, it cannot disable the spot again. RESET_ON_NEW_RUN
        /// keeps its finished quests until the next run.
        /// </summary>
        public void OnConsume(List<QuestContractData> questsData)
        {
            if (!IsFullfilled()) return;
            
            if (behavior == ObjectSpotData.DisableQuest.EBehavior.RESET_ON_CONSUME)
            {
                EnableQuests(false);
                quests.Clear();
                CreateQuests(questsData);
                EnableQuests(true);
            }
            else if (behavior == ObjectSpotData.DisableQuest.EBehavior.ONCE)
            {
                EnableQuests(false);
                quests.Clear();
            }
        }

        /// <summary>
        /// Requires at least one quest, and every quest must be fulfilled.
        /// </summary>
        public bool IsFullfilled()
        {
            if (quests.Count == 0) return false;

            foreach (QuestContract quest in quests)
            {
                if (!quest.IsFullfilled) return false;
            }

            return true;
        }
        
        public void OnBeforeSave()
        {
            if (quests != null)
            {
                for (int q = 0; q < quests.Count; q++)
                {
                    quests[q].OnBeforeSave();
                }
            }
        }

        public void OnAfterLoad()
        {
            if (quests != null)
            {
                for (int q = 0; q < quests.Count; q++)
                {
                    quests[q].OnAfterLoad();
                }
            }
        }
    }
}
