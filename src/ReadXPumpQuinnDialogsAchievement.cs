/*
 * Stores the distinct UniqueIDs of dialogs from read events that pass the filters, in the
 * readPumpQuinnDialogIds list of achievement data slot 0. The achievement is checked once
 * numberOfDialogsToRead IDs are stored. Other event types and filter failures only log, and only
 * when debug messages are on.
 */
using System;
using System.Linq;
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class ReadXPumpQuinnDialogsAchievement : GameRunEventAchievement
{
    /// <summary>
    /// Counts distinct dialogs only, so rereading a dialog adds nothing toward it.
    /// </summary>
    public int numberOfDialogsToRead;
    public override void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, this.eventFilters, this.filterBehavior))
        {
            DialogReadGameRunEvent diagEvent = evt as DialogReadGameRunEvent;
            if (diagEvent != null)
            {
                DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);
                if (!achData.readPumpQuinnDialogIds.Contains(diagEvent.dialogRead.UniqueID))
                {
                    achData.readPumpQuinnDialogIds.Add(diagEvent.dialogRead.UniqueID);
                }

                // Example: with a threshold of 3, the check fires on the third distinct ID and on
                // every qualifying event after that.
                if (achData.readPumpQuinnDialogIds.Count >= this.numberOfDialogsToRead)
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
}
