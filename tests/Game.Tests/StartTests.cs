/*
 * Gives each test a fresh data folder under one random temporary root per test run, and helpers
 * that boot the game host on it and type input lines. StartRun boots, runs an optional hook, then
 * plays from the title to the first room. BootWithPlayer instead places a player on a hand-built
 * floor. The test checks that the main menu shows only after the logos, with its focus and version
 * text.
 */
using System;
using System.IO;
using Host;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class StartTests
{
    /// <summary>The data folders of this test run (and their cloud folders beside them), removed when it ends.</summary>
    private static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());

    static StartTests()
    {
        // Recursive delete of the root removes every data folder, and each "-cloud" folder beside
        // it, at once, but only when the process exits.
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Root, true);
    }

    public static string NewDataPath()
    {
        // A random name per call gives each test its own folder, and its "-cloud" sibling stays
        // inside Root.
        string path = Path.Combine(Root, Path.GetRandomFileName());
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>Types the lines one after the other.</summary>
    public static void Inputs(params string[] lines)
    {
        foreach (string line in lines)
        {
            GameHost.Input(line);
        }
    }

    /// <summary>Title screen, Play, the first (empty) slot: the run's first room with the player in it.</summary>
    public static GameObject StartRun(Action beforeRun = null)
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(NewDataPath());
        // The hook runs after boot but before the title inputs, so it can change state before a
        // slot is chosen.
        beforeRun?.Invoke();
        Inputs("Jump", "UIValidate", "wait 120", "UIValidate", "wait 960");
        return PlayerSpawner.GetFirstPlayer().gameObject;
    }

    /// <summary>A new game with the player spawned on a plain floor.</summary>
    public static GameObject BootWithPlayer()
    {
        // Cleared so players listed by an earlier boot don't remain.
        PlayerSpawner.SpawnedPlayers.Clear();
        GameHost.Boot(NewDataPath());
        GameObject floor = new GameObject("Floor", typeof(BoxCollider2D));
        floor.GetComponent<BoxCollider2D>().size = new Vector2(60f, 1f);
        // A 60 by 1 box centred half a unit down has its top at y = 0, where the player is placed,
        // and spans x from -30 to 30.
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        GameObject player = PoolManager.InstantiateAtPos(PlayerPrefab.Asset(), Vector3.zero).Item1;
        GameHost.Frames(2);
        return player;
    }

    [Fact]
    public void LogosThenAnyButtonLeadToTheMainMenuWithTheVersion()
    {
        SplashScreen.justLaunch = true;
        GameHost.Boot(NewDataPath());
        SplashScreen splash = FirstScene.Splash;

        // A press during the logos doesn't open the menu yet.
        GameHost.Input("Jump");
        Assert.False(splash.menuFolder.activeSelf);

        Inputs("wait 360", "Jump");
        Assert.False(SplashScreen.justLaunch);
        Assert.True(splash.menuFolder.activeSelf);
        Assert.False(splash.pressAnyButtonFolder.activeSelf);
        Assert.Same(splash.menuButtons[0].gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Equal("V." + typeof(GameHost).Assembly.GetName().Version.ToString(3), splash.GetComponent<UpdateVersionNumberText>().versionNumberText.text);

        GameHost.Input("-UIVertical");
        Assert.Same(splash.menuButtons[1].gameObject, EventSystem.current.currentSelectedGameObject);
    }
}
