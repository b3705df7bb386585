/*
 * Counts distinct mini-bosses killed in the killedThanagers list of achievement data slot 0. A
 * kill is identified by the first receiver tag on an enemy-killed event that starts with "Mini_".
 * The achievement is checked once the list reaches nbrOfThanagersToKill entries. Events that fail
 * the filters or are of another type only log, and only when debug messages are on.
 */
using System;
using System.Linq;
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class KillAllThanagersAchievement : GameRunEventAchievement
{
    public int nbrOfThanagersToKill;
    public override void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, this.eventFilters, this.filterBehavior))
        {
            EnemyKilledGameRunEvent killEvent = evt as EnemyKilledGameRunEvent;
            if (killEvent != null)
            {
                DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);

                // If no tag starts with "Mini_", the empty string is stored and counts as one
                // entry, though only once.
                string miniBossName = "";
                foreach(string eventsReceiverTag in killEvent.receiverTags)
                {
                    if (eventsReceiverTag.StartsWith("Mini_"))
                    {
                        miniBossName = eventsReceiverTag;
                        break;
                    }
                }
                if (!achData.killedThanagers.Contains(miniBossName))
                {
                    achData.killedThanagers.Add(miniBossName);
                }
                // The test runs on every valid kill event, even when nothing new was added.
                if (achData.killedThanagers.Count >= this.nbrOfThanagersToKill)
                {
                    this.hasPassedFilters = true;
                    AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
                }
            }
            else if (DA_AchievementManagerHelper.singleton.showDebugMessages)
                MagicDebug.DebugLogError("Achievement : event was not a enemy killed game run event");
        }
        else if(DA_AchievementManagerHelper.singleton.showDebugMessages)
            MagicDebug.DebugLogError(string.Concat("Achievement : event did not pass filters for ach ", this.myAchUniqueName));
    }
}
