/*
 * Boots with a fresh data path and leaves the title screen. It presses down once per menu button
 * to reach the link below Quit, confirms, and checks the URL that was opened.
 */
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    [Fact]
    public void TheTitleMenusCommunityLinkBelowQuitOpensItsUrl()
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(StartTests.NewDataPath());
        GameHost.Input("Jump");
        for (int i = 0; i < FirstScene.Splash.menuButtons.Length; i++)
        {
            GameHost.Input("-UIVertical");
        }
        GameHost.Input("UIValidate");

        Assert.Equal(WorldLinks.CommunityUrl, Application.LastOpenedURL);
    }
}
