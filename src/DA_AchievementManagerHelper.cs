/*
 * Waits until the achievement system and the run manager exist. It then collects every achievement
 * whose definition is a GameRunEventAchievement and subscribes its CheckRecievedEvent to the run
 * event that achievement names. It unsubscribes them again when disabled. It also looks up an
 * achievement's data by event name, and it can reset all achievement progress in memory, in the
 * save file, and on Steam when Steam is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

public class DA_AchievementManagerHelper : SingletonNoEdit<DA_AchievementManagerHelper>
{
    public bool showDebugMessages;

    List<AchievementData> gameRunAchievements;

    public override void Awake()
    {
        base.Awake();

        StartCoroutine(Init());
    }

    public IEnumerator Init()
    {
        // Polls once per frame until the managers are ready, because registration dereferences
        // both singletons.
        while (!AchievementManager.InitDone || GameRunManager.singleton == null || AchievementManager.singleton == null)
            yield return null;

        RegisterGameRunAchievements(true);
    }

    void OnDisable()
    {
        RegisterGameRunAchievements(false);
    }

    void RegisterGameRunAchievements(bool register)
    {
        // The list is built once and then reused, so unregistering removes exactly the handlers
        // that were added.
        if (gameRunAchievements == null)
        {
            gameRunAchievements = new List<AchievementData>();
            var achievements = AchievementManager.singleton.GetAllAchievements();

            if (achievements != null)
            {
                for (int i = 0; i < achievements.Count; i++)
                {
                    if (achievements[i].achievement is GameRunEventAchievement)
                        gameRunAchievements.Add(achievements[i]);
                }
            }
        }
        
        foreach (var data in gameRunAchievements)
        {
            GameRunEventAchievement ach = data.achievement as GameRunEventAchievement;

            if (ach && GameRunManager.singleton)
            {
                // The same call with register false removes the subscription. myAchUniqueName is
                // copied so the achievement can later report itself to AchievementManager by name.
                GameRunManager.singleton.RegisterOnGameRunEvent(ach.eventName, ach.CheckRecievedEvent, register);
                ach.myAchUniqueName = data.uniqueName;
            }
        }
    }

    private System.Action<bool> AchievementUnlocked(AchievementSaveData achievementSaveData, AchievementData achievementUniqueName)
    {
        return status =>
        {
            if (status)
                achievementSaveData.SetSent(achievementUniqueName, false);
        };
    }

    /// <summary>
    /// Returns the first registered data whose event name matches runEventAch's, or null. Two
    /// achievements on the same event both resolve to the first one.
    /// </summary>
    public AchievementData GetMyData(GameRunEventAchievement runEventAch)
    {
        AchievementData returnData = null;
        foreach (var data in this.gameRunAchievements)
        {
            GameRunEventAchievement ach = data.achievement as GameRunEventAchievement;

            if (ach != null && ach.eventName == runEventAch.eventName)
            {
                returnData = data;
                break;
            }
        }

        return returnData;

    }

    public void ResetAllAchievements()
    {
        List<AchievementData> allAchievements = AchievementManager.singleton.GetAllAchievements();
        AchievementSaveData achievementSaveData = SaveManager.GetSystemSavedData().AchievementData;

        foreach (var data in allAchievements)
        {
            // GameRunEventAchievement.Reset is not an override. It has to be called through the
            // derived type to clear hasPassedFilters.
            GameRunEventAchievement ach = data.achievement as GameRunEventAchievement;

            if (ach != null)
            {
                ach.Reset();
            }
            else data.achievement.Reset();
        }

        achievementSaveData.achievementsActivated.Clear();

        // The cast, or reading the loader, throws when there is no Steam loader. The catch only
        // logs, so the local reset is still saved.
        try
        {
            if (((LoaderSteam)PlatformManager.singleton.Loader).isLoaded)
            {
                Steamworks.SteamUserStats.ResetAll(true);
            }
        }
        catch (System.Exception)
        {
            Debug.Log("No PlatformLoaderSteam");
        }

        // Writes the cleared activation list and the reset state to the save.
        SaveManager.SaveNormalSave();
    }
}
