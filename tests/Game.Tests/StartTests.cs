using System.IO;
using Host;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class StartTests
{
    public static string NewDataPath()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>Title screen, Play, the first (empty) slot: the run's first room with the player in it.</summary>
    public static GameObject StartRun(System.Action beforeRun = null)
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(NewDataPath());
        beforeRun?.Invoke();
        GameHost.Press("Jump");
        GameHost.Press("UIValidate");
        GameHost.Frames(60 * 2);
        GameHost.Press("UIValidate");
        GameHost.Frames(60 * 16);
        return PlayerSpawner.GetFirstPlayer().gameObject;
    }

    /// <summary>A new game with the player spawned on a plain floor.</summary>
    public static GameObject BootWithPlayer()
    {
        PlayerSpawner.SpawnedPlayers.Clear();
        GameHost.Boot(NewDataPath());
        GameObject floor = new GameObject("Floor", typeof(BoxCollider2D));
        floor.GetComponent<BoxCollider2D>().size = new Vector2(60f, 1f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        GameObject player = PoolManager.InstantiateAtPos(PlayerPrefab.Asset(), Vector3.zero).Item1;
        GameHost.Frames(2);
        return player;
    }

    [Fact]
    public void LogosThenAnyButtonLeadToTheMainMenu()
    {
        SplashScreen.justLaunch = true;
        GameHost.Boot(NewDataPath());
        SplashScreen splash = FirstScene.Splash;

        GameHost.Press("Jump");
        Assert.False(splash.menuFolder.activeSelf);

        GameHost.Frames(60 * 6);
        Assert.False(SplashScreen.justLaunch);
        GameHost.Press("Jump");

        Assert.True(splash.menuFolder.activeSelf);
        Assert.False(splash.pressAnyButtonFolder.activeSelf);
        Assert.Same(splash.menuButtons[0].gameObject, EventSystem.current.currentSelectedGameObject);
    }
}
