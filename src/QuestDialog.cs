/*
 * Runtime state of a quest-gated dialog. It moves through LOCKED, CONDITIONED and SELECTABLE, then
 * to CANCELED. Each of the first three states takes its quests from a matching container in
 * QuestDialogData, and finishing them advances the state through CheckCurrentQuests. The dialog
 * can be picked while CONDITIONED with all quests fulfilled, or while SELECTABLE. At run end, an
 * unread dialog whose previous state held reset-on-new-run quests steps back. After loading, the
 * state is reconciled against the containers.
 */
using Magic.Helpers;
using Magic.Saving;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuestDialog : SelectableDialogInstance
{
    [SerializeField]
    private EState currentState;
    [SerializeField]
    List<QuestContract> currentQuests = new List<QuestContract>();

    /// <summary>
    /// Set when leaving a state whose container has reset-on-new-run quests; cleared when the
    /// dialog is read or at run end.
    /// </summary>
    [SerializeField]
    bool shouldDecreaseStateIfNotReadOnRunEnd;

    public new QuestDialogData Data { get { return base.Data as QuestDialogData; } }


    /// <summary>
    /// Order matters: state changes use ++ and -- and the code compares states with &lt; and &gt;.
    /// </summary>
    [Serializable]
    public enum EState
    {
        LOCKED,
        CONDITIONED,
        SELECTABLE,
        CANCELED,
    }

    public QuestDialog(DialogData data) : base(data)
    {
        currentState = EState.LOCKED;

        CreateQuestForState(false);
    }

    public override bool CanSelectDialog()
    {
        if (base.CanSelectDialog())
        {
            // && binds tighter than ||, so this reads as (CONDITIONED and all quests fulfilled) or
            // SELECTABLE.
            if (currentState == EState.CONDITIONED && AreCurrentQuestsFullfilled(true)
                || currentState == EState.SELECTABLE)
            {
                return !Data.disablingDialogByFlag.HasDisablingFlagValid();
            }
        }
        return false;
    }

    /// <summary>
    /// An empty quest list counts as fulfilled. With checkCheckQuest false, any CheckQuestContract
    /// makes the result false even if it is fulfilled.
    /// </summary>
    public bool AreCurrentQuestsFullfilled(bool checkCheckQuest)
    {
        foreach (var quest in currentQuests)
        {
            if (!checkCheckQuest && quest is CheckQuestContract)
                return false;

            if (!quest.IsFullfilled)
                return false;
        }
        return true;
    }

    public override void Start()
    {
        base.Start();
        EnableCurrentQuests(true);
    }

    public override void Stop()
    {
        base.Stop();
        EnableCurrentQuests(false);
    }

    /// <summary>
    /// Enabling also subscribes OnQuestFinished and disabling unsubscribes it, so every quest in
    /// the list is either fully enabled or fully disabled.
    /// </summary>
    private void EnableCurrentQuests(bool enable)
    {
        foreach (var quest in currentQuests)
        {
            if (enable)
            {
                quest.OnEnable();
                quest.RegisterOnFinishedListener(OnQuestFinished);
            }
            else
            {
                quest.OnDisable();
                quest.RegisterOnFinishedListener(OnQuestFinished, false);
            }
        }
    }

    /// <summary>
    /// Runs on every quest completion. An AND container advances only when all quests are fulfilled
    /// and none are check quests; an OR container advances on any completion. The local
    /// currentState holds the container, so the field is written through this.currentState.
    /// </summary>
    private void CheckCurrentQuests()
    {
        var currentState = GetCurrentStateQuestContainer();
        if (currentState.behavior == QuestDialogData.QuestContainer.EBehavior.AND
            ? AreCurrentQuestsFullfilled(false)
            : true)
        {
            EnableCurrentQuests(false);
            currentQuests.Clear();
            if (this.currentState == EState.SELECTABLE)
            {
                this.currentState = EState.CANCELED; // change state to force end
            }
            else
            {
                // Records whether the container being left resets on a new run, so OnRunEnd can
                // return to it if the dialog goes unread.
                this.shouldDecreaseStateIfNotReadOnRunEnd = currentState.HasQuestResetingOnNewRun();
                CreateQuestForState(true);
                EnableCurrentQuests(true);
            }
        }
    }

    private void OnQuestFinished(QuestContract quest)
    {
        CheckCurrentQuests();
    }

    public override void OnDialogRead()
    {
        base.OnDialogRead();
        shouldDecreaseStateIfNotReadOnRunEnd = false;

        if (nbRunDisable == -1)
        {
            EnableCurrentQuests(false);
            currentQuests.Clear();
        }
    }

    /// <summary>
    /// Advances until a state yields quests, stopping at SELECTABLE. Example: an empty unlock
    /// container and a conditions container with 2 quests leave the dialog in CONDITIONED with 2
    /// quests.
    /// </summary>
    private void CreateQuestForState(bool goToNextState)
    {
        if (goToNextState)
            currentState++;

        while ((currentQuests == null || currentQuests.Count == 0))
        {
            var currentStateCont = GetCurrentStateQuestContainer();
            if (currentStateCont == null || currentStateCont.questsData.Count == 0)
            {
                if (currentState == EState.SELECTABLE)
                    break;
                currentState++;
            }
            else
            {
                CreateQuestsFromList(currentStateCont.questsData);
                if (currentQuests.Count == 0)
                {
                    if (currentState == EState.SELECTABLE)
                        break;
                    currentState++;
                }
            }
        }
    }

    /// <summary>
    /// Always steps back at least once, then keeps stepping back past states whose container is
    /// empty, stopping at LOCKED or when the container is null. Example: from SELECTABLE with an
    /// empty conditions container, it ends at LOCKED.
    /// </summary>
    private void DecreaseStateToLastStateWithQuests()
    {
        QuestDialogData.QuestContainer data = null;
        do
        {
            currentState--;
            data = GetCurrentStateQuestContainer();
        }
        while (currentState > EState.LOCKED && (data != null && data.questsData.Count == 0));
    }

    private QuestDialogData.QuestContainer GetCurrentStateQuestContainer()
    {
        switch (currentState)
        {
            case EState.LOCKED:
                return Data.unlockQuestsContainer;
            case EState.CONDITIONED:
                return Data.conditionsQuestsContainer;
            case EState.SELECTABLE:
                return Data.cancelQuestsContainer;
            default:
                return null;
        }
    }

    /// <summary>
    /// Null entries are logged and skipped, so the list can end up shorter than the data list, or
    /// empty.
    /// </summary>
    private void CreateQuestsFromList(List<QuestContractData> questsData)
    {
        EnableCurrentQuests(false);
        currentQuests.Clear();
        foreach (var questData in questsData)
        {
            if (questData == null)
                MagicDebug.DebugLogError("[DIALOG]Null quest in " + Data.name + " !", Data);
            else
                currentQuests.Add(questData.CreateInstance());
        }
    }

    /// <summary>
    /// The dialog stays in its current state if it was read during the run.
    /// </summary>
    public override void OnRunEnd()
    {
        base.OnRunEnd();
        if (shouldDecreaseStateIfNotReadOnRunEnd)
        {
            EnableCurrentQuests(false);
            currentQuests.Clear();
            DecreaseStateToLastStateWithQuests();
            CreateQuestForState(false);
            EnableCurrentQuests(true);
            shouldDecreaseStateIfNotReadOnRunEnd = false;
        }
    }

    public override void OnAfterLoad()
    {
        // Quests restore their own state before the base class does.
        foreach (var quest in currentQuests)
        {
            quest.OnAfterLoad();
        }

        base.OnAfterLoad();

        if (Data == null)
        {
            MagicDebug.DebugLogError("[DIALOG]Null dialog data in save ! A dialog might have been deleted. It will be deleted on save load.", null);
        }
        else if (currentState < EState.SELECTABLE && currentQuests.Count > 0)
        {
            bool goToNextState = false;
            do
            {
                goToNextState = false;
                var stateCont = GetCurrentStateQuestContainer();
                if (stateCont == null)
                    return;
                foreach (var quest in currentQuests)
                {
                    bool questFind = false;
                    foreach (var contData in stateCont.questsData)
                    {
                        if (quest.Data == contData)
                        {
                            questFind = true;
                            break;
                        }
                    }
                    if (!questFind)
                    {
                        goToNextState = true;
                        currentState++;
                        break;
                    }
                }
                if (!goToNextState)
                    break;
            }
            while (currentState != EState.SELECTABLE);
        }
        else if (currentState < EState.SELECTABLE)
        {
            currentState = EState.SELECTABLE;
        }
    }

    public override void OnBeforeSave()
    {
        base.OnBeforeSave();
        foreach (var quest in currentQuests)
        {
            quest.OnBeforeSave();
        }

    }
}
