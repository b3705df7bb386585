/*
 * Defines the shared configuration of a spot: its enabling rules, the chance to show nothing,
 * disabling flags, disabling quest groups, and the factory that creates its save. The hidden guid
 * backs GetGuid for the save database.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ObjectSpotData : GameData, IDatabaseSaved
{
    [HideInInspector] [SerializeField]
    private string guid;

    public bool disableTargetNPCIfNothingToSpawn;
    public EBehavior enableBehavior;

    [Range(0f, 1f)] public float chanceToDisplayNothing = 0.1f;

    public List<NPCSpotData> automaticallyEnableIfWereDisabledLastTime = new List<NPCSpotData>();
    
    [System.Serializable]
    public enum EBehavior
    {
        OR, AND
    }

    [System.Serializable]
    public class DisableQuest
    {   
        public EBehavior behavior = EBehavior.RESET_ON_NEW_RUN;

        public List<QuestContractData> quests = new List<QuestContractData>();
        
        [System.Serializable]
        public enum EBehavior
        {
            /// <summary>
            /// ONCE clears the group after it is consumed, RESET_ON_NEW_RUN rebuilds it on a new or
            /// loaded run, and RESET_ON_CONSUME rebuilds it each time it is consumed.
            /// </summary>
            ONCE, RESET_ON_NEW_RUN, RESET_ON_CONSUME
        }

    }

    public List<DisableQuest> questsDisablingSpot = new List<DisableQuest>();

    public SelectableDialogData.DisableDialogByFlagList flagDisablingSpot = new SelectableDialogData.DisableDialogByFlagList();

    #region Overrides of SaveScriptableAsset

    public abstract NPCSpotSave CreateSpotSave();

    #endregion

    public string GetGuid() => this.guid;
}
