using System.IO;
using System.Linq;
using Host;
using Magic.RoomEditor;
using Magic.UI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PauseFlowTests
{
    /// <summary>A room of the run with its spawned player, then the pause menu opened.</summary>
    private static GameMenu PausedInRoom()
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(StartTests.NewDataPath());
        GameObject room = TestRoom.Build();
        Menus.RoomIcon(room.transform, new Rect(-20f, -2f, 40f, 16f));
        PlayerPrefab.Spawn(new Vector3(5f, 0f, 0f));
        GameHost.Frames(3);
        GameHost.Press("Pause");
        GameHost.Frames(2);
        return Object.FindObjectOfType<GameMenu>();
    }

    private static void Submit(GameObject control)
    {
        EventSystem.current.SetSelectedGameObject(control);
        GameHost.Press("UIValidate");
    }

    [Fact]
    public void OptionsFromThePauseMenuStopSavingAndBackGivesThePauseMenuBack()
    {
        GameMenu menu = PausedInRoom();
        PauseMenu pause = menu.pauseMenu;
        Submit(menu.optionsButton.gameObject);
        OptionsMenuUI options = (OptionsMenuUI)UIModuleManager.singleton.GetModule("OptionsMenu");
        Assert.True(options.IsDisplay);
        Assert.False(menu.IsDisplay);
        Assert.False(SaveManager.singleton.saveEnabled);

        GameHost.Press("UICancel");
        GameHost.Frames(2);
        Assert.False(options.IsDisplay);
        Assert.True(menu.IsDisplay);
        Assert.True(pause.IsPaused);
        Assert.True(SaveManager.singleton.saveEnabled);
        Assert.Equal("Level 0", menu.levelText.text);
    }

    [Fact]
    public void TheMapPlacesTheRoomIconAndZoomsMovesAndRecentresOnInput()
    {
        PausedInRoom();
        GameHost.Press("Select");
        DAMapModule map = Object.FindObjectOfType<DAMapModule>();
        DAMapHandler handler = map.mapHandler;
        Assert.True(map.IsDisplay);
        Assert.False(map.noAvailableWindow.activeSelf);
        Image icon = Assert.Single(handler.mapContent.GetComponentsInChildren<Image>());
        Assert.Equal(new Vector2(0f, 6f * handler.pixelsPerUnit), icon.rectTransform.anchoredPosition);

        Vector2 start = handler.mapContent.anchoredPosition;
        ReInput.SetAxis(RewiredActions.UIZoom, 1f);
        GameHost.Frames(30);
        ReInput.SetAxis(RewiredActions.UIZoom, 0f);
        Assert.Equal(2f, handler.mapContent.localScale.x, 3);

        ReInput.SetAxis(RewiredActions.UIHorizontal, 1f);
        GameHost.Frames(30);
        ReInput.SetAxis(RewiredActions.UIHorizontal, 0f);
        GameHost.Frame();
        Assert.True(handler.mapContent.anchoredPosition.x < start.x * 2f - 1f);

        GameHost.Press("UIYmenu");
        Vector2 player = PlayerSpawner.GetFirstPlayer().transform.position;
        Assert.Equal(-player.x * handler.pixelsPerUnit * 2f, handler.mapContent.anchoredPosition.x, 3);
        Assert.Equal(-player.y * handler.pixelsPerUnit * 2f, handler.mapContent.anchoredPosition.y, 3);
    }

    [Fact]
    public void QuitFromTheRunAsksThenReturnsToTheTitleScreen()
    {
        GameMenu menu = PausedInRoom();
        Submit(menu.quitButton.gameObject);
        ConfirmWindow confirm = Object.FindObjectOfType<ConfirmWindow>();
        Assert.True(confirm.IsDisplay);
        Submit(confirm.confirmButton);
        GameHost.Frames(60 * 3);

        Assert.False(menu.pauseMenu.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Object.FindObjectOfType<RoomData>());
        Assert.NotNull(Object.FindObjectOfType<SplashScreen>());
    }

    [Fact]
    public void RestartFromTheRunAsksThenLoadsTheLobby()
    {
        GameMenu menu = PausedInRoom();
        Assert.True(menu.restartButton.gameObject.activeSelf);
        Submit(menu.restartButton.gameObject);
        Submit(Object.FindObjectOfType<ConfirmWindow>().confirmButton);
        GameHost.Frames(60 * 6);

        Assert.False(menu.pauseMenu.IsPaused);
        Assert.Equal("Room_Lobby", Object.FindObjectOfType<RoomData>().gameObject.scene.name);
        Assert.True(DALevelManager.Instance.IsInLobby());
    }

    private static int SlowFrameReports()
    {
        string folder = Unity.Cloud.UserReporting.Plugin.UnityUserReporting.CurrentClient.Endpoint;
        return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").Count(f => File.ReadAllText(f).Contains("FramerateMonitor triggered")) : 0;
    }

    [Fact]
    public void TenSecondsOfSlowFramesFileOneReport()
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(StartTests.NewDataPath());
        EngineLoop.FrameStep = 0.1f;
        GameHost.Frames(95);
        Assert.Equal(0, SlowFrameReports());
        GameHost.Frames(20 + 150);
        EngineLoop.FrameStep = 1f / 60f;
        Assert.Equal(1, SlowFrameReports());
    }
}
