/*
 * Dialog data asset with three quest containers, for unlocking, for conditions and for cancelling;
 * QuestDialog reads them by state.
 */
using Magic.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestDialogData : SelectableDialogData
{
    public QuestContainer unlockQuestsContainer = new QuestContainer();
    public QuestContainer conditionsQuestsContainer = new QuestContainer();
    public QuestContainer cancelQuestsContainer = new QuestContainer();

    /// <summary>
    /// Each instance starts in LOCKED; see the QuestDialog constructor.
    /// </summary>
    public override DialogInstance CreateInstance()
    {
        return new QuestDialog(this);
    }

    /// <summary>
    /// Copies the quest lists from otherDialog into this asset, only when otherDialog is a
    /// QuestDialogData.
    /// </summary>
    public override void Copy(DialogData otherDialog)
    {
        base.Copy(otherDialog);

        var other = otherDialog as QuestDialogData;
        if (other != null)
        {
            other.unlockQuestsContainer.questsData.CopyToCustom(ref unlockQuestsContainer.questsData);
            other.conditionsQuestsContainer.questsData.CopyToCustom(ref conditionsQuestsContainer.questsData);
            other.cancelQuestsContainer.questsData.CopyToCustom(ref cancelQuestsContainer.questsData);
        }
    }

    /// <summary>
    /// A list of quests plus a rule for whether all of them (AND) or any one of them (OR) must
    /// finish.
    /// </summary>
    [Serializable]
    public class QuestContainer
    {
        [Serializable]
        public enum EBehavior
        {
            OR, AND
        }
        public EBehavior behavior = EBehavior.AND;
        public List<QuestContractData> questsData;

        public QuestContainer()
        {
            questsData = new List<QuestContractData>();
        }

        /// <summary>
        /// True if any entry is an event-based quest marked ResetOnNewRun; other types and null
        /// entries fail the cast and are skipped.
        /// </summary>
        public bool HasQuestResetingOnNewRun()
        {
            foreach (var quest in questsData)
            {
                var eventQuest = quest as EventBasedQuestContractData;
                if (eventQuest != null && eventQuest.ResetOnNewRun)
                    return true;
            }
            return false;
        }
    }
}
