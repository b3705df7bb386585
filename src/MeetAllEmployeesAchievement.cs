/*
 * For each read dialog that passes the filters, adds every speaker whose name prefix is listed in
 * neededCharacters to the metEmployees list of achievement data slot 0. The achievement is checked
 * once the list is at least as long as neededCharacters. Other event types and filter failures
 * only log, and only when debug messages are enabled.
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

public class MeetAllEmployeesAchievement : GameRunEventAchievement
{
    public List<string> neededCharacters;
    public override void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, this.eventFilters, this.filterBehavior))
        {
            DialogReadGameRunEvent diagEvent = evt as DialogReadGameRunEvent;

            if (diagEvent != null)
            {
                DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);

                foreach (CharacterDialogData characterDialog in diagEvent.speakers)
                {
                    string speakerName = characterDialog.ToString();
                    // The name is the ToString text before the first underscore, so "Name_Happy"
                    // gives "Name". A value with no underscore makes IndexOf return -1, and
                    // Substring then throws ArgumentOutOfRangeException.
                    speakerName = speakerName.Substring(0, speakerName.IndexOf('_'));

                    if (this.neededCharacters.Contains(speakerName) && !achData.metEmployees.Contains(speakerName))
                    {
                        achData.metEmployees.Add(speakerName);
                    }
                }

                // Progress compares lengths only: the list's count against neededCharacters.Count,
                // not which names are present.
                if (achData.metEmployees.Count >= this.neededCharacters.Count)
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
