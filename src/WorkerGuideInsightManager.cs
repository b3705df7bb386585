/*
 * Queues popups and shows them one at a time. A finished guide quest appends its entry's title and
 * text. Elevator contracts go to the front of the queue and replace a guide popup that is on
 * screen. Update does nothing while paused or while the first player is missing or dead. Otherwise
 * it shows the next queued item when nothing is displayed, or, when a guide popup is up and Select
 * is pressed, opens the guide at that entry and empties the queue.
 */
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;

public class WorkerGuideInsightManager : SingletonNoEdit<WorkerGuideInsightManager>
{
    public InsightElement insightUI;
    public InsightElement adviceUI;
    public BeforeElevatorInsighElement beforeElevatorUI;

    private List<InsightInfo> entryInfos = new List<InsightInfo>();
    private bool isInsightDisplay;
    private InsightInfo lastInsightInfo;
    private InsightElement currentInsight;
    private WorkerGuideEntriesData.WorkerGuideEntry currentEntry;
    private PauseMenu pauseMenu;
    public abstract class InsightInfo
    {
        public string titleText;
        public string descriptionText;
    }

    public class WorkerGuideInsightInfo : InsightInfo
    {
        public WorkerGuideEntriesData.WorkerGuideEntry.InsightType insightType;
        public WorkerGuideEntriesData.WorkerGuideEntry entry;
    }

    public class BeforeElevatorInsightInfo : InsightInfo
    {
        public BeforeElevatorContract contract;
    }

    /// <summary>
    /// The pause menu module is looked up by name on first use and cached; a failed lookup is
    /// retried on each access.
    /// </summary>
    private PauseMenu MyPauseMenu {
        get
        {
            if (pauseMenu == null)
            {
                pauseMenu = Magic.UI.UIModuleManager.singleton.GetModule("PauseMenu") as PauseMenu;
            }
            return pauseMenu;
        }
    }

    public bool IsInsightActive()
    {
        return currentInsight && currentInsight.IsDisplay;
    }

    public bool IsWorkerGuideInsight()
    {
        // Any current popup other than the elevator element counts as a guide popup.
        return currentInsight && !(currentInsight is BeforeElevatorInsighElement);
    }

    public void OnWorkerGuideQuestFinished(QuestContract quest)
    {
        // Extras are searched and checkUnlock is on, so a quest whose matching entry or extra is
        // already unlocked adds nothing to the queue.
        WorkerGuideEntriesData.WorkerGuideEntry workerGuideEntry = WorkerGuideManager.singleton.data.GetEntryAssociatedToQuest(quest.Data, true, true);
        if (workerGuideEntry == null)
        {
            return;
        }

        WorkerGuideInsightInfo info = new WorkerGuideInsightInfo();

        info.insightType = workerGuideEntry.insightType;
        info.titleText = workerGuideEntry.IGEntryTitle;
        info.descriptionText = workerGuideEntry.IGEntryShortDescription;
        info.entry = workerGuideEntry;

        entryInfos.Add(info);
    }

    public void OnBeforeElevatorQuestFinished(BeforeElevatorContract contract)
    {
        BeforeElevatorInsightInfo info = new BeforeElevatorInsightInfo();
        info.contract = contract;

        // Elevator contracts go ahead of every queued guide item.
        entryInfos.Insert(0, info);
        // Only a guide popup is interrupted; a displayed elevator popup keeps its place and the
        // new contract waits at the front.
        if (IsInsightActive() && lastInsightInfo != null && !(lastInsightInfo is BeforeElevatorInsightInfo))
        {
            currentInsight.HideUI(false);
            DisplayNextEntry();
        }
    }

    private void DisplayNextEntry()
    {
        // The queue must not be empty here; both callers check the count or have just inserted an
        // item.
        var next = entryInfos[0];
        entryInfos.RemoveAt(0);
        if (next is WorkerGuideInsightInfo info)
        {
            switch (info.insightType)
            {
                case WorkerGuideEntriesData.WorkerGuideEntry.InsightType.Insight:
                    currentInsight = insightUI;
                    // Insight popups set only a title; Advice popups also set the short
                    // description.
                    currentInsight.titleText.Term = info.titleText;
                    break;
                case WorkerGuideEntriesData.WorkerGuideEntry.InsightType.Advice:
                    currentInsight = adviceUI;
                    currentInsight.titleText.Term = info.titleText;
                    currentInsight.descriptionText.Term = info.descriptionText;
                    break;
            }
            currentEntry = info.entry;
        }
        else if (next is BeforeElevatorInsightInfo elevarInfo)
        {
            currentInsight = beforeElevatorUI;
            beforeElevatorUI.InitUI(elevarInfo.contract);
        }

        // Remembers which kind of item is on screen, for the interruption check when an elevator
        // contract arrives.
        lastInsightInfo = next;
        currentInsight.DisplayUI(false);
    }

    public void Update()
    {
        // Nothing is shown or handled while the pause menu is missing, cannot update or is paused,
        // or while the first player is absent or dead.
        if (MyPauseMenu == null || MyPauseMenu && !MyPauseMenu.CanUpdate() || MyPauseMenu.IsPaused || PlayerSpawner.GetFirstPlayer() == null || (PlayerSpawner.GetFirstPlayer() && PlayerSpawner.GetFirstPlayer().healthManager.IsDead))
        {
            return;
        }

        if (!IsInsightActive() && entryInfos.Count > 0)
        {
            DisplayNextEntry();
        }
        else if (IsInsightActive() && IsWorkerGuideInsight() && Rewired.ReInput.players.Players[0].GetButtonDown(RewiredActions.Select))
        {
            // The guide opens at the entry of the popup on screen; the popup is then hidden and
            // every queued item dropped.
            MyPauseMenu.OpenWorkerGuideMenu(currentEntry);
            currentInsight.HideUI(true);
            ClearCurrentInsights();
        }
    }

    /// <summary>
    /// Hides any current popup instantly, discards all pending items and forgets the current and
    /// last info.
    /// </summary>
    public void ClearCurrentInsights()
    {
        if (currentInsight != null)
        {
            currentInsight.HideUI(true);
        }
        entryInfos.Clear();
        currentInsight = null;
        lastInsightInfo = null;
    }
}
