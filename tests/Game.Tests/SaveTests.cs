using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Magic.Gameplay.GameRunEvents;
using Magic.RoomEditor;
using Magic.UI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SaveTests
{
    /// <summary>Boots on the data folder and opens the save slots from the main menu.</summary>
    private static SaveSlotSelectorUI OpenSlots(string dataPath)
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(dataPath);
        GameHost.Press("Jump");
        GameHost.Press("UIValidate");
        GameHost.Frames(30);
        return FirstScene.Splash.saveSlotUI;
    }

    /// <summary>Plays a new game in slot 0: the intro video, the load of the first level, its save.</summary>
    private static string NewGameInSlot0()
    {
        string dataPath = StartTests.NewDataPath();
        OpenSlots(dataPath);
        GameHost.Press("UIValidate");
        GameHost.Frames(60 * 20);
        return dataPath;
    }

    private static void MoveSelection(float x)
    {
        ReInput.SetAxis(RewiredActions.UIHorizontal, x);
        GameHost.Frame();
        ReInput.SetAxis(RewiredActions.UIHorizontal, 0f);
        GameHost.Frame();
    }

    [Fact]
    public void NewGameInASlotIsSavedAndLoadsBackInTheNextRun()
    {
        string dataPath = StartTests.NewDataPath();
        SaveSlotSelectorUI slots = OpenSlots(dataPath);
        Assert.True(slots.IsDisplay);
        Assert.All(slots.saveSlots, slot => Assert.True(slot.IsEmpty));
        Assert.Same(slots.saveSlots[0].gameObject, EventSystem.current.currentSelectedGameObject);

        GameHost.Press("UIValidate");
        Assert.True(slots.videoIntro.gameObject.activeSelf);
        GameHost.Frames(60 * 20);
        Assert.Equal(0, SaveManager.GetAllSavedData().CurrentSlot);
        Assert.Equal(1, PersistentGameData.instance.allData.runCount);
        Assert.True(File.Exists(MultiSlotSavedData.SlotFilePath(0)));

        // The next run of the program reads the slot back and loads it without the intro.
        slots = OpenSlots(dataPath);
        Assert.False(slots.saveSlots[0].IsEmpty);
        Assert.True(slots.saveSlots[0].filledSlot.activeSelf);
        Assert.Equal("1", slots.saveSlots[0].runCountText.text);
        Assert.True(slots.saveSlots[1].IsEmpty && slots.saveSlots[2].IsEmpty);

        GameHost.Press("UIValidate");
        Assert.False(slots.videoIntro.gameObject.activeSelf);
        GameHost.Frames(60 * 6);
        Assert.Equal(0, SaveManager.GetAllSavedData().CurrentSlot);
        Assert.Equal(1, PersistentGameData.instance.allData.runCount);
        Assert.Equal(RunData.WorldName, DeathApPlayerData.Instance.GetCurrentLevel());
    }

    [Fact]
    public void QuittingARunToTheTitleUnloadsItsRoomAndItsSlotLoadsItAgain()
    {
        NewGameInSlot0();
        RoomData oldRoom = UnityEngine.Object.FindObjectOfType<RoomData>();
        GameHost.Press("Pause");
        GameHost.Frames(2);
        GameMenu menu = UnityEngine.Object.FindObjectOfType<GameMenu>();
        EventSystem.current.SetSelectedGameObject(menu.quitButton.gameObject);
        GameHost.Press("UIValidate");
        EventSystem.current.SetSelectedGameObject(UnityEngine.Object.FindObjectOfType<ConfirmWindow>().confirmButton);
        GameHost.Press("UIValidate");
        GameHost.Frames(60 * 3);
        Assert.True(oldRoom == null);
        Assert.Null(UnityEngine.Object.FindObjectOfType<RoomData>());

        GameHost.Press("Jump");
        GameHost.Press("UIValidate");
        GameHost.Frames(30);
        SaveSlotSelectorUI slots = UnityEngine.Object.FindObjectOfType<SaveSlotSelectorUI>();
        Assert.False(slots.saveSlots[0].IsEmpty);
        GameHost.Press("UIValidate");
        GameHost.Frames(60 * 6);
        Assert.Equal(0, SaveManager.GetAllSavedData().CurrentSlot);
        Assert.Equal(1, PersistentGameData.instance.allData.runCount);
        Assert.Equal(RunData.WorldName, DeathApPlayerData.Instance.GetCurrentLevel());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<RoomData>());
        // The weapon odds saves name their weapons by ID and get the forge's own flags back.
        List<SpecificWeaponOddsModelerSave> odds = SingletonNoEdit<RunModelerManager>.singleton.weaponOddsModeler.allWeaponOddsSave.OfType<SpecificWeaponOddsModelerSave>().ToList();
        Assert.NotEmpty(odds);
        Assert.All(odds, save => Assert.NotNull(ForgeSettings.Instance.currentUpgradeList.GetWeaponInfo(save.weaponFlag)));
    }

    [Fact]
    public void DeletingASlotAsksFirstAndOnlyAFilledSlotCanBeDeleted()
    {
        string dataPath = NewGameInSlot0();
        SaveSlotSelectorUI slots = OpenSlots(dataPath);

        // An empty slot is not deleted and opens no window.
        MoveSelection(1f);
        Assert.Same(slots.saveSlots[1].gameObject, EventSystem.current.currentSelectedGameObject);
        GameHost.Press("UIXmenu");
        Assert.Null(UnityEngine.Object.FindObjectOfType<ConfirmWindow>());
        MoveSelection(-1f);

        GameHost.Press("UIXmenu");
        ConfirmWindow window = UnityEngine.Object.FindObjectOfType<ConfirmWindow>();
        Assert.True(window.IsDisplay);
        Assert.Equal(UnityEngine.UI.Navigation.Mode.None, slots.saveSlots[0].button.navigation.mode);

        // Back answers no: the slot and its file stay, navigation comes back.
        GameHost.Press("UICancel");
        Assert.False(window.IsDisplay);
        Assert.False(slots.saveSlots[0].IsEmpty);
        Assert.True(File.Exists(MultiSlotSavedData.SlotFilePath(0)));
        Assert.Equal(UnityEngine.UI.Navigation.Mode.Explicit, slots.saveSlots[0].button.navigation.mode);
        Assert.True(slots.IsDisplay);

        GameHost.Frames(10);
        GameHost.Press("UIXmenu");
        window = UnityEngine.Object.FindObjectOfType<ConfirmWindow>();
        EventSystem.current.SetSelectedGameObject(window.confirmButton);
        GameHost.Press("UIValidate");
        Assert.True(slots.saveSlots[0].IsEmpty);
        Assert.True(slots.saveSlots[0].emptySlot.activeSelf);
        Assert.False(File.Exists(MultiSlotSavedData.SlotFilePath(0)));
    }

    [Fact]
    public void CloudConflictWindowWaitsForTheTitleAndGivesThePlayersChoice()
    {
        SplashScreen.justLaunch = true;
        GameHost.Boot(StartTests.NewDataPath());
        DateTime local = new DateTime(2024, 3, 1, 10, 30, 0);
        DateTime cloud = new DateTime(2024, 3, 2, 18, 45, 0);
        List<SaveType> choices = new List<SaveType>();
        SaveManager.singleton.ReportCloudSaveConflict(local, cloud, choices.Add);

        GameHost.Frames(10);
        Assert.True(SaveManager.singleton.IsInSaveConflict);
        Assert.Null(UnityEngine.Object.FindObjectOfType<SaveConflictWindow>());

        // Once the logos are over, the window shows both dates with the local save focused.
        GameHost.Frames(60 * 6);
        SaveConflictWindow window = UnityEngine.Object.FindObjectOfType<SaveConflictWindow>();
        Assert.True(window.IsDisplay);
        Assert.Equal(cloud.ToShortDateString() + " " + cloud.ToShortTimeString(), window.cloudDateTime.text);
        Assert.Same(window.localToggle.gameObject, EventSystem.current.currentSelectedGameObject);

        // Unticking the local save and pressing Ok picks the cloud one, once.
        GameHost.Press("UIValidate");
        EventSystem.current.SetSelectedGameObject(window.transform.Find("Ok").gameObject);
        GameHost.Press("UIValidate");
        Assert.Equal(new[] { SaveType.REMOTE }, choices);
        Assert.False(SaveManager.singleton.IsInSaveConflict);
        Assert.True(window == null);
    }

    [Fact]
    public void StatisticsCountedInARunAreKeptInTheSlotAndShownInTheLobbyNextTime()
    {
        string dataPath = StartTests.NewDataPath();
        DeathAndBossTests.DieAtTheBoss(dataPath);
        Assert.Equal("1", SavedStatisticsManager.singleton.GetStatValue(RunAchievements.BossFightsStat));

        // The next time the slot is loaded, the lobby's run summary shows the counts it kept.
        OpenSlots(dataPath);
        GameHost.Press("UIValidate");
        GameHost.Frames(60 * 6);
        foreach (string line in new[] { "Horizontal 60", "Interact", "Skill" })
        {
            GameHost.Input(line);
        }
        GeneralStatisticsPanelUI general = UnityEngine.Object.FindObjectOfType<RunSummaryNPC>().runSummaryModuleUI.generalStatsPanel;
        Assert.True(general.IsDisplay);
        Assert.Equal("1", general.totalAttemps.text);
        Assert.Equal(new[] { "1", "0" }, general.eventStatsLinks.Select(l => l.valueText.text));
    }
}
