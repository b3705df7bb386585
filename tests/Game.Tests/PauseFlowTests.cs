/*
 * Tests the pause menu flow and the slow-frame monitor. The first test pauses a run and goes
 * through options, the map and the report entry, checking time scale, saving and which module
 * shows. The second boots to the title, runs frames at a tenth of a second each, and counts the
 * report files the framerate monitor writes.
 */
using System.IO;
using System.Linq;
using Host;
using Magic.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PauseFlowTests
{
    [Fact]
    public void PauseStopsTimeAndGivesOptionsMapReportAndResume()
    {
        StartTests.StartRun();
        PauseMenu pause = (PauseMenu)UIModuleManager.singleton.GetModule("PauseMenu");
        // The first tab's module is the game menu that shows on pause.
        GameMenu menu = (GameMenu)pause.tabList[0].tabModule;
        StartTests.Inputs("Pause", "wait 2");
        Assert.True(pause.IsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(menu.IsDisplay);

        // Options stop saving until Back gives the pause menu back.
        StartTests.Inputs("-UIVertical", "UIValidate");
        OptionsMenuUI options = (OptionsMenuUI)UIModuleManager.singleton.GetModule("OptionsMenu");
        Assert.True(options.IsDisplay);
        Assert.False(SaveManager.singleton.saveEnabled);
        StartTests.Inputs("UICancel", "wait 2");
        Assert.False(options.IsDisplay);
        Assert.True(menu.IsDisplay);
        Assert.True(SaveManager.singleton.saveEnabled);
        // A fresh save shows level 0.
        Assert.Equal("Level 0", menu.levelText.text);

        // The map shows the room's icon; Back resumes the game.
        GameHost.Input("Select");
        DAMapModule map = Object.FindObjectOfType<DAMapModule>();
        Assert.True(map.IsDisplay);
        Assert.False(menu.IsDisplay);
        Assert.NotEmpty(map.mapHandler.mapContent.GetComponentsInChildren<Image>());
        // The map's centre button leaves the hidden menu tab's stats panel alone.
        GameHost.Input("UIYmenu");
        Assert.False(menu.statsDetailsPanel.IsDisplay);
        // Back from the map resumes play, so the time scale is 1 again.
        StartTests.Inputs("UICancel", "wait 2");
        Assert.False(pause.IsPaused);
        Assert.False(map.IsDisplay);
        Assert.Equal(1f, Time.timeScale);

        // The pause menu's report entry resumes and opens the report form.
        StartTests.Inputs("Pause", "wait 2", "-UIVertical", "-UIVertical", "UIValidate", "wait 2");
        Assert.False(pause.IsPaused);
        Assert.Equal(UserReportingScript.ReportState.ShowingForm, UserReportingScript.singleton.State);
        GameHost.Input("UICancel");
        Assert.Equal(UserReportingScript.ReportState.None, UserReportingScript.singleton.State);
    }

    private static int SlowFrameReports()
    {
        // Reads report files from the client's endpoint as a folder; if the folder is missing the
        // count is zero.
        string folder = Unity.Cloud.UserReporting.Plugin.UnityUserReporting.CurrentClient.Endpoint;
        return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").Count(f => File.ReadAllText(f).Contains("FramerateMonitor triggered")) : 0;
    }

    [Fact]
    public void TenSecondsOfSlowFramesFileOneReport()
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(StartTests.NewDataPath());
        // Each frame advances 0.1 s. After 95 frames (9.5 s) no report is filed; after 170 more
        // (26.5 s in all) exactly one is.
        EngineLoop.FrameStep = 0.1f;
        GameHost.Input("wait 95");
        Assert.Equal(0, SlowFrameReports());
        GameHost.Input("wait 170");
        // The frame step is set back to 1/60 before asserting, so later frames run at normal
        // speed.
        EngineLoop.FrameStep = 1f / 60f;
        Assert.Equal(1, SlowFrameReports());
    }
}
