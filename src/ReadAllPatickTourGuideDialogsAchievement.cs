/*
 * Tracks read tour-guide dialogs as UniqueIDs in the readTourGuideDialogIds list of achievement
 * data slot 0. The achievement is granted once the list is at least as long as the dialogs field.
 * Two paths feed the list. CheckRecievedEvent adds the ID of any dialog-read event that passes the
 * filters. EffectiveCheckSave is hooked by CheckSave to the first player spawn and adds every
 * configured dialog that DialogManager already reports as read. Neither path adds an ID already in
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class ReadAllPatickTourGuideDialogsAchievement : GameRunEventAchievement
{
    public List<QuestDialogData> dialogs;
    public override void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, this.eventFilters, this.filterBehavior))
        {
            DialogReadGameRunEvent diagEvent = evt as DialogReadGameRunEvent;
            if (diagEvent != null)
            {
                DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);
                // This path does not check that the read dialog is one of dialogs, so the event
                // filters decide which reads count.
                if (!achData.readTourGuideDialogIds.Contains(diagEvent.dialogRead.UniqueID))
                {
                    achData.readTourGuideDialogIds.Add(diagEvent.dialogRead.UniqueID);
                }

                // Example: with 6 configured dialogs, the sixth distinct stored ID passes the
                // check.
                if (achData.readTourGuideDialogIds.Count >= this.dialogs.Count)
                {
                    this.hasPassedFilters = true;
                    AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
                }
            }
            else if (DA_AchievementManagerHelper.singleton.showDebugMessages)
                MagicDebug.DebugLogError("Achievement : event was not a dialog read game run event");
        }
        else if (DA_AchievementManagerHelper.singleton.showDebugMessages)
            MagicDebug.DebugLogError(string.Concat("Achievement : event did not pass filters for ach ", this.myAchUniqueName));
    }
    public override void CheckSave()
    {
        PlayerSpawner.ToDoOnFirstPlayerSpawn += EffectiveCheckSave;
    }

    public void EffectiveCheckSave(UserControllableSimple user)
    {
        DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);

        // Scanning DialogManager adds reads that never arrived here as events, so the list matches
        // saved read state.
        foreach (QuestDialogData dialogData in this.dialogs)
        {
            if (DialogManager.singleton.IsDialogRead(dialogData))
            {
                if (!achData.readTourGuideDialogIds.Contains(dialogData.UniqueID))
                {
                    achData.readTourGuideDialogIds.Add(dialogData.UniqueID);
                }
            }
        }


        if (achData.readTourGuideDialogIds.Count >= this.dialogs.Count)
        {
            this.hasPassedFilters = true;
            AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
        }

        // Unhooked so the scan happens once per CheckSave.
        PlayerSpawner.ToDoOnFirstPlayerSpawn -= EffectiveCheckSave;
    }
}
