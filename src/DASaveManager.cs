/*
 * Specializes the save manager for this game: it names DA_AllSavedData as the root saved type and
 * shows a save-conflict window when local and cloud saves disagree. The conflict request's dates
 * and callback are kept in fields. A coroutine then waits until the splash screen is over before
 * it opens the window with them.
 */
using Magic.Gameplay.GameRunEvents;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections;
using UnityEngine;
using static CursesManager;
using static ForgeSettings;

public class DASaveManager : SaveManager
{
    public GameObject saveConflictWindow;

    DateTime localDateTemp;
    DateTime cloudDateTemp;
    Action<SaveType> saveConflictCallbackTemp;

    public override Type AllSavedDataType => typeof(DA_AllSavedData);
    public bool JustLoadLevel { get; set; }

    public override void OpenCloudSaveConflictWindow(DateTime localSaveDate, DateTime cloudSaveDate, Action<SaveType> callback)
    {
        // Kept in fields because the window opens later from a coroutine; a second request
        // arriving before then overwrites these values.
        localDateTemp = localSaveDate;
        cloudDateTemp = cloudSaveDate;
        saveConflictCallbackTemp = callback;

        StartCoroutine(WaitSplashThenLaunchSaveConflictWindow());
    }

    // The Save Conflict Window does not show up if it opens during the splash screen
    IEnumerator WaitSplashThenLaunchSaveConflictWindow()
    {
        while (SplashScreen.justLaunch)
        {
            yield return null;
        }

        MakeSaveConflictWindowCallback();
    }

    private void MakeSaveConflictWindowCallback()
    {
        // Throw the Save Conflict Window
        SaveConflictWindow.InstantiateSaveConflictWindow(saveConflictWindow, null, localDateTemp, cloudDateTemp, saveConflictCallbackTemp);
    }
}
