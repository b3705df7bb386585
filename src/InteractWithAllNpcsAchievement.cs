/*
 * Records each NPC the player interacts with in the metEmployees list of achievement data slot 0.
 * The achievement is checked once that list holds amountNeeded names. Events that fail the filters
 * or are not NPC-interaction events only log an error, and only when debug messages are enabled.
 */
using System;
using System.Linq;
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class InteractWithAllNpcsAchievement : GameRunEventAchievement
{
    public int amountNeeded;
    public override void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, this.eventFilters, this.filterBehavior))
        {
            InteractWithNPCGameRunEvent interactEvent = evt as InteractWithNPCGameRunEvent;
            if (interactEvent != null)
            {
                DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);
                // Names already present are skipped, so repeated interactions with one NPC count
                // once.
                if (!achData.metEmployees.Contains(interactEvent.npcName))
                {
                    achData.metEmployees.Add(interactEvent.npcName);
                }

                if (achData.metEmployees.Count >= this.amountNeeded)
                {
                    this.hasPassedFilters = true;
                    // The achievement is checked under this literal name rather than
                    // this.myAchUniqueName.
                    AchievementManager.singleton.CheckAchievement("Se rapprocher du personnel");
                }
            }
            else if(DA_AchievementManagerHelper.singleton.showDebugMessages)
                MagicDebug.DebugLogError(string.Concat("Achievement : event was not interact npc event ", this.myAchUniqueName));
        }
        else if(DA_AchievementManagerHelper.singleton.showDebugMessages)
            MagicDebug.DebugLogError(string.Concat("Achievement : event did not pass filters for ach ", this.myAchUniqueName));
    }
}
