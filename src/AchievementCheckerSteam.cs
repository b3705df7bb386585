/*
 * Steam-backed achievement checker. Init succeeds only when the platform loader is a LoaderSteam
 * that has finished loading, and it then caches the Steam achievement list. Unlock finds the Steam
 * achievement by the item's Steam ID through GetAchievement. If that achievement is not yet
 * achieved, Unlock triggers it and marks the save-data entry as not sent.
 */
using System;
using System.Collections;
using Magic.Helpers;
using UnityEngine;
using Steamworks;
using Steamworks.Data;

public class AchievementCheckerSteam : AchievementCheckerBase
{
    bool initOk;

    /// <summary>
    /// Cached by Init. GetAchievement scans it in full on each lookup.
    /// </summary>
    IEnumerable allAchievements;

    public override void Init(Action<bool> initCallback)
    {
        // Once init has succeeded, later calls return at once without calling the callback. A
        // failed init can be tried again.
        if (initOk)
            return;

        LoaderSteam loader = PlatformManager.singleton.Loader as LoaderSteam;

        if (loader && loader.isLoaded)
        {
            initOk = true;
            allAchievements = SteamUserStats.Achievements;
        }

        if (initCallback != null)
            initCallback(initOk);
    }

    /// <summary>
    /// Linear search on Identifier. Before init, or when no entry matches, it returns false and
    /// hands back a default Achievement.
    /// </summary>
    public bool GetAchievement(string achID, out Achievement achievement)
    {
        if (!initOk)
        {
            achievement = new Achievement();
            return false;
        }
        
        foreach (Achievement item in allAchievements)
        {
            if(item.Identifier == achID)
            {
                achievement = item;
                return true;
            }
        }

        achievement = new Achievement();
        return false;
    }

    public override void SendProgression(AchievementData _achievement)
    {
        
    }

    public override void Unlock(AchievementData achievement, Action<bool> unlockedCallback)
    {
        if (!initOk)
        {
            MagicDebug.DebugLogError("Achievement : init not done, cannot unlock achievement");
            return;
        }       

        if(GetAchievement(achievement.idPerPlatform.steamID, out Achievement sAch))
        {
            // Only entries not yet achieved are triggered and flagged, so repeated Unlock calls
            // for the same achievement change nothing further.
            if (!sAch.State)
            {
                sAch.Trigger();
                SaveManager.GetSystemSavedData().AchievementData.SetSent(achievement, false);
            }
        }  

        if (unlockedCallback != null)
            unlockedCallback(true);
    }
}
