/*
 * Game data for a guide made of groups of entries. Each entry may be locked behind a quest, and
 * each of its extra descriptions may be locked behind its own quest. Unlock, seen and reactivation
 * state live in a save record attached through AssociatedSaveData. Most checks read that record
 * without a null check, so it has to be attached before they run; only AlreadySeen handles its
 * absence. Advice entries with an activation quest record a run count, play time or clock tick
 * when marked fulfilled, and NeedReactivation reports once the chosen wait has passed since then.
 */
using System;
using System.Collections.Generic;
using Magic.Helpers;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using Magic.Packages.MagicLoading.Runtime.Loading;

public class WorkerGuideEntriesData : GameData
{
    [Serializable]
    public class WorkerGuideEntry : ISearchFilterable
    {
        public enum InsightType { Insight, Advice }

        public InsightType insightType;
        public string entryName = "New Entry";

        [I2Term]
        public string IGEntryTitle;
        [I2Term]
        public string IGEntryDescription;
        [I2Term]
        public string IGEntryShortDescription;
        public QuestContractData lockedQuest;

        public AdditionalEntryInfo[] additionalDescription;

        [Serializable]
        public class AdditionalEntryInfo
        {
            [I2Term]
            public string IGEntryDescription;
            public QuestContractData lockedQuest;
        }

        public enum ReactivationType { None, Run, InGameTime, RealTime}

        public QuestContractData activationQuest;
        public ReactivationType reactivationType;
        
        public float inGameTimeToWait;
        public double realTimeToWait;
        public int runCount;
        public MagicAsset spriteAsset;
        [Range(0f, 3f)]
        public float spriteScale = 1f;
        public Vector2 spriteOffset;

        /// <summary>
        /// Without a save record this reads false and writes are dropped.
        /// </summary>
        public bool AlreadySeen
        {
            get
            {
                if (AssociatedSaveData == null)
                {
                    return false;
                }
                else {
                    return AssociatedSaveData.alreadySeen;
                }
            }
            set
            {
                if (AssociatedSaveData != null)
                {
                    AssociatedSaveData.alreadySeen = value;
                }
            }
        }
        public WorkerGuideManager.WorkerGuideEntySaveData AssociatedSaveData { get; set; }


        /// <summary>
        /// Earlier names of this entry, so save records written under a previous name still match
        /// in IsMatchingSaveData.
        /// </summary>
        public List<string> oldNames = new List<string>();

        /// <summary>
        /// Check is entry is unlock.
        /// </summary>
        /// <returns></returns>
        public bool IsUnlock()
        {
            // An entry with no lockedQuest is unlocked without touching the save record; otherwise
            // the record's unlocked flag decides.
            return lockedQuest == null || AssociatedSaveData.unlocked;
        }

        public bool IsAdditionalInfoUnlock(int additionalIndex)
        {
            // Short-circuiting returns false for an index past the array before any read. An extra
            // with no lockedQuest counts as unlocked. Otherwise the flag at the same index of the
            // save record's additionalUnlock list decides.
            return additionalIndex < additionalDescription.Length && additionalDescription[additionalIndex] != null && (additionalDescription[additionalIndex].lockedQuest == null || AssociatedSaveData.additionalUnlock[additionalIndex]);
        }

        public void CheckAndFixUnlockState()
        {
            // This only ever sets unlocked, never clears it, so an entry already unlocked stays
            // unlocked even if the quest is not reported fulfilled.
            var isFullfield = SingletonNoEdit<WorkerGuideManager>.singleton.IsQuestFullfield(lockedQuest);
            if (isFullfield)
            {
                AssociatedSaveData.unlocked = true;
            }
        }

        public void CheckAndFixAdditionalInfoUnlockState(int additionalIndex )
        {
            // Out-of-range indexes, null extras and extras without a lock quest have nothing to
            // fix.
            if( additionalIndex >= additionalDescription.Length  || additionalDescription[additionalIndex] == null || additionalDescription[additionalIndex].lockedQuest == null)
            {
                return;
            }

            var isFullfield = SingletonNoEdit<WorkerGuideManager>.singleton.IsQuestFullfield(additionalDescription[additionalIndex].lockedQuest);
            if (isFullfield)
            {
                AssociatedSaveData.additionalUnlock[additionalIndex] = true;
            }
        }

        /// <summary>
        /// Is entry reactivated.
        /// </summary>
        /// <returns></returns>
        public bool IsReactivated() {
            // Only Advice entries with an activation quest can be reactivated; for any other entry
            // the saved flag is ignored.
            return insightType == InsightType.Advice && activationQuest != null && AssociatedSaveData.isReactivated;
        }

        /// <summary>
        /// Every space-separated word must appear somewhere in entryName, ignoring case, so "fire
        /// bow" matches "Bow of Fire". Double spaces produce empty words, which match any name
        /// because IndexOf of an empty string is 0.
        /// </summary>
        public bool IsMatch(string searchString)
        {
            var words = searchString.Split(' ');

            for (int i = 0; i < words.Length; ++i)
            {
                if (entryName.IndexOf(words[i], StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return false;
                }
            }

            return true;
        }

        public bool IsMatchingSaveData(WorkerGuideManager.WorkerGuideEntySaveData saveData)
        {
            // The current name is tried first, then each old name in list order.
            if (saveData.entry == entryName)
            {
                return true;
            }

            for (int i = 0; i < oldNames.Count; i++)
            {
                if (saveData.entry == oldNames[i])
                {
                    return true;
                }
            }
            return false;
        }

        public bool NeedReactivation()
        {
            // Locked entries, non-Advice entries, entries without an activation quest or
            // reactivation type, and entries already reactivated never need reactivation.
            if (!IsUnlock() || insightType != InsightType.Advice || activationQuest == null || reactivationType == ReactivationType.None || AssociatedSaveData.isReactivated)
            {
                return false;
            }

            bool needReactivation = false;
            switch (reactivationType)
            {
                case ReactivationType.Run:
                    // If the run count was 7 at the last activation and is now 10, with runCount
                    // 3, then 10 - 7 = 3 >= 3 gives true.
                    needReactivation = PersistentGameData.instance.allData.runCount - AssociatedSaveData.lastActivRunCounter >= runCount;
                    break;
                case ReactivationType.InGameTime:                    
                    // The play-time gap is read as seconds. For example, playTime 500 with a saved
                    // 380 gives 120, which meets an inGameTimeToWait of 120.
                    needReactivation = TimeSpan.FromSeconds(PersistentGameData.instance.allData.playTime - AssociatedSaveData.lastActivInGameTime).TotalSeconds >= inGameTimeToWait;
                    break;
                case ReactivationType.RealTime:
                    // Tick differences are in 100-nanosecond units and are compared in minutes. A
                    // gap of 90 minutes meets a realTimeToWait of 60.
                    var diff = new TimeSpan(DateTime.Now.Ticks - AssociatedSaveData.lastActivRealTime);
                    needReactivation = diff.TotalMinutes >= realTimeToWait;
                    break;
            }

            return needReactivation;
        }

        internal void SetAsFullfield()
        {
            // Besides unlocking, a reactivating Advice entry has isReactivated cleared and the
            // counter for its reactivation type stamped with the current value. NeedReactivation
            // measures from that baseline.
            AssociatedSaveData.unlocked = true;
            if (insightType == InsightType.Advice && activationQuest != null && reactivationType != ReactivationType.None)
            {
                AssociatedSaveData.isReactivated = false;
                switch (reactivationType)
                {
                    case ReactivationType.Run:
                        AssociatedSaveData.lastActivRunCounter = PersistentGameData.instance.allData.runCount;
                        break;
                    case ReactivationType.InGameTime:                        
                        AssociatedSaveData.lastActivInGameTime = PersistentGameData.instance.allData.playTime;
                        break;
                    case ReactivationType.RealTime:
                        AssociatedSaveData.lastActivRealTime = DateTime.Now.Ticks;
                        break;
                }
            }
        }

        internal void SetAdditionalInfoFullfield(int index)
        {
            // Indexes beyond the save record's additionalUnlock list are ignored.
            if (index >= AssociatedSaveData.additionalUnlock.Count)
            { return; }
            AssociatedSaveData.additionalUnlock[index] = true;

        }
    }
    /// <summary>
    /// A named, colored set of entries, searchable by group name.
    /// </summary>
    [Serializable]
    public class WorkerGuideGroup : ISearchFilterable
    {
        [I2Term]
        public string IGGroupName;
        public string groupName = "";
        public List<WorkerGuideEntry> entries = new List<WorkerGuideEntry>();
        public Color color = Color.white;

        /// <summary>
        /// Tints immediate-mode GUI drawing with the group color; EndSetColor puts the tint back to
        /// white.
        /// </summary>
        private void BeginSetColor()
        {
            GUI.color = this.color;
        }

        private void EndSetColor()
        {
            GUI.color = Color.white;
        }

        /// <summary>
        /// Same word-by-word, case-insensitive match as the entry search, applied to groupName.
        /// </summary>
        public bool IsMatch(string searchString)
        {
            var words = searchString.Split(' ');

            for (int i = 0; i < words.Length; ++i)
            {
                if (groupName.IndexOf(words[i], StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True as soon as one entry is unlocked; an empty group gives false.
        /// </summary>
        public bool AsUnlockEntries()
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if( entries[i].IsUnlock())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when some entry is unlocked but not yet seen; entries that are still locked never
        /// count as unseen.
        /// </summary>
        public bool AsUnseenEntries()
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].IsUnlock() && !entries[i].AlreadySeen)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public List<WorkerGuideGroup> entriesGroups = new List<WorkerGuideGroup>();
    /// <summary>
    /// Static pieces for localization term names: a folder, a group suffix and the suffixes for
    /// entry title, description and short description.
    /// </summary>
    public static string workerGuideFolderI2 = "WorkerGuide";
    public static string groupSuffixI2 = "Group";
    public static string titleSuffixI2 = "_Title";
    public static string descriptionSuffixI2 = "_Desc";
    public static string shortDescriptionSuffixI2 = "_ShortDesc";

    /// <summary>
    /// Scans groups and entries in list order and stops at the first entry whose own locked quest
    /// has the same GUID as contractData. When searchAdditionnalDesc is set, an entry whose extras'
    /// locked quest matches also counts. With checkUnlock, a match whose matching part is already
    /// unlocked returns null instead of the entry. With no match anywhere the result is null.
    /// </summary>
    public WorkerGuideEntry GetEntryAssociatedToQuest(QuestContractData contractData, bool searchAdditionnalDesc, bool checkUnlock = false)
    {
        foreach (WorkerGuideGroup group in entriesGroups)
        {
            foreach (WorkerGuideEntry ent in group.entries)
            {
                // Entries without a locked quest are skipped unless their additional descriptions
                // are searched.
                if (ent.lockedQuest == null && !searchAdditionnalDesc)
                {
                    continue;
                }
                // The entry's own quest is checked before its extras, so it takes precedence on
                // the same entry.
                if (ent.lockedQuest != null && ent.lockedQuest.GetGuid() == contractData.GetGuid())
                {
                    if( checkUnlock && ent.IsUnlock() )
                    {
                        return null;
                    }
                    else
                    {
                        return ent;

                    }
                }

                if (searchAdditionnalDesc)
                {
                    // Extras are checked in index order; the first matching one decides the
                    // result.
                    for (int i = 0; i < ent.additionalDescription.Length; ++i)
                    {
                        if (ent.additionalDescription[i].lockedQuest != null && ent.additionalDescription[i].lockedQuest.GetGuid() == contractData.GetGuid())
                        {
                            if (checkUnlock && ent.IsAdditionalInfoUnlock(i))
                            {
                                return null;
                            }
                            else
                            {
                                return ent;
                            }
                        }
                    }
                }
            }
        }

        return null;
    }
}
