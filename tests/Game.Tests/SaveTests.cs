using System.IO;
using System.Linq;
using Host;
using Magic.RoomEditor;
using Magic.UI;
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
        StartTests.Inputs("Jump", "UIValidate", "wait 30");
        return FirstScene.Splash.saveSlotUI;
    }

    [Fact]
    public void SlotsAreStartedSavedQuitLoadedAndDeletedThroughTheirWindow()
    {
        string dataPath = StartTests.NewDataPath();
        SaveSlotSelectorUI slots = OpenSlots(dataPath);
        Assert.All(slots.saveSlots, slot => Assert.True(slot.IsEmpty));
        StartTests.Inputs("UIValidate", "wait 1200");
        Assert.Equal(0, SaveManager.GetAllSavedData().CurrentSlot);
        Assert.True(File.Exists(MultiSlotSavedData.SlotFilePath(0)));

        // The pause menu's quit asks first; Yes goes back to the title, unloading the run's room.
        StartTests.Inputs("Pause", "wait 2", "UIVertical", "UIValidate", "UIValidate", "wait 180");
        Assert.Null(Object.FindObjectOfType<RoomData>());
        Assert.NotNull(Object.FindObjectOfType<SplashScreen>());
        StartTests.Inputs("Jump", "UIValidate", "wait 30", "UIHorizontal", "UIValidate", "wait 1200");
        Assert.Equal(1, SaveManager.GetAllSavedData().CurrentSlot);

        // The next run of the program reads both slots back; the second is deleted after Yes.
        slots = OpenSlots(dataPath);
        Assert.False(slots.saveSlots[0].IsEmpty);
        Assert.Equal("1", slots.saveSlots[0].runCountText.text);
        Assert.False(slots.saveSlots[1].IsEmpty);
        StartTests.Inputs("UIHorizontal", "UIXmenu");
        ConfirmWindow window = Object.FindObjectOfType<ConfirmWindow>();
        Assert.True(window.IsDisplay);
        GameHost.Input("UIValidate");
        Assert.True(slots.saveSlots[1].IsEmpty);
        Assert.False(File.Exists(MultiSlotSavedData.SlotFilePath(1)));
        Assert.Same(slots.saveSlots[1].gameObject, EventSystem.current.currentSelectedGameObject);

        StartTests.Inputs("wait 10", "-UIHorizontal", "UIValidate", "wait 360");
        Assert.Equal(0, SaveManager.GetAllSavedData().CurrentSlot);
        Assert.Equal(1, PersistentGameData.instance.allData.runCount);
        Assert.Equal(RunData.WorldName, DeathApPlayerData.Instance.GetCurrentLevel());
        Assert.Single(Object.FindObjectsOfType<RoomData>());
    }

    [Fact]
    public void ACloudCopyThatDiffersOpensTheConflictWindowAndTheChosenCopyIsLoaded()
    {
        string dataPath = StartTests.NewDataPath();
        string cloudSystemFile = Path.Combine(dataPath + "-cloud", "system.sav");
        SplashScreen.justLaunch = false;
        GameHost.Boot(dataPath);
        bool vibration = GameOption.GetVibration();
        // Vibration changed in the options: the system file and its cloud copy are written.
        StartTests.Inputs("Jump", "-UIVertical", "UIValidate", "UINext", "UINext", "UINext", "wait 2", "-UIVertical", "UIValidate", "UICancel");
        byte[] changedOnAnotherMachine = File.ReadAllBytes(cloudSystemFile);
        StartTests.Inputs("UIValidate", "UINext", "UINext", "UINext", "wait 2", "-UIVertical", "UIValidate", "UICancel");
        Assert.Equal(vibration, GameOption.GetVibration());
        File.WriteAllBytes(cloudSystemFile, changedOnAnotherMachine);

        SplashScreen.justLaunch = true;
        GameHost.Boot(dataPath);
        GameHost.Input("wait 10");
        Assert.True(SaveManager.singleton.IsInSaveConflict);
        Assert.Null(Object.FindObjectOfType<SaveConflictWindow>());

        // Once the logos are over, the window shows with the local copy focused; ticking the cloud
        // copy unticks it, and Ok picks the cloud copy, which is read again.
        GameHost.Input("wait 360");
        SaveConflictWindow window = Object.FindObjectOfType<SaveConflictWindow>();
        Assert.True(window.IsDisplay);
        Assert.Same(window.localToggle.gameObject, EventSystem.current.currentSelectedGameObject);
        GameHost.Input("UIValidate");
        Assert.True(window.localToggle.isOn);
        StartTests.Inputs("-UIVertical", "UIValidate");
        Assert.False(window.localToggle.isOn);
        StartTests.Inputs("-UIVertical", "UIValidate");
        Assert.False(SaveManager.singleton.IsInSaveConflict);
        Assert.True(window == null);
        Assert.NotEqual(vibration, GameOption.GetVibration());
        Assert.Equal(changedOnAnotherMachine, File.ReadAllBytes(MultiSlotSavedData.SystemFilePath));
    }

    [Fact]
    public void StatisticsCountedAcrossRunsShowInTheLobbysRunSummary()
    {
        DeathAndBossTests.DieAtTheBoss(StartTests.NewDataPath());
        Assert.Equal("1", SavedStatisticsManager.singleton.GetStatValue(RunAchievements.BossFightsStat));

        // A second run from the lobby's elevator meets the boss again, then the pause menu's restart leads back.
        LobbyTests.TakeElevator();
        StartTests.Inputs("cheat LoadWorldBoss", "wait 700");
        StartTests.Inputs("Horizontal 40", "wait 60", "Validate", "wait 30", "Validate", "wait 60");
        StartTests.Inputs("Pause", "wait 2", "-UIVertical", "UIValidate", "UIValidate", "wait 360");
        LobbyTests.Walk(Lobby.RunSummaryX);
        StartTests.Inputs("Interact", "Skill");
        GeneralStatisticsPanelUI general = Object.FindObjectOfType<RunSummaryNPC>().runSummaryModuleUI.generalStatsPanel;
        Assert.True(general.IsDisplay);
        Assert.Equal("2", general.totalAttemps.text);
        Assert.Equal(new[] { "2", "0" }, general.eventStatsLinks.Select(l => l.valueText.text));
    }
}
