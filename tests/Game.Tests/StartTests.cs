using System.IO;
using Host;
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
