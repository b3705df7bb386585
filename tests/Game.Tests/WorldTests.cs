using System.Collections.Generic;
using Host;
using Magic.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    [Fact]
    public void VersusCinematicWaitsForItsDialogThenHandsControlBack()
    {
        GameHost.Boot(StartTests.NewDataPath());
        CharacterDialogData boss = WorldDialogs.Speaker("Boss");
        SelectableDialogData talk = WorldDialogs.Dialog<SelectableDialogData>("BossTalk", boss, "Line one", "Line two");
        DialogManagerUI box = WorldDialogs.EnsureDialogUI(talk);
        CinematicManager manager = WorldCinematics.EnsureCinematicManager();
        DA_CustomTimelineCinematic cinematic = WorldCinematics.VersusCinematic(new List<SelectableDialogData> { talk }, boss, 2f);
        GameHost.Frames(2);

        CinematicManager.StartCinematic(cinematic, manager.playerCamera.CameraComp);
        GameHost.Frames(240);
        Assert.True(CinematicManager.isInCinematic);
        Assert.Equal("Line one", box.CurrentLine.line);

        GameHost.Press("Validate");
        Assert.Equal("Line two", box.CurrentLine.line);
        GameHost.Frames(60);
        GameHost.Press("Validate");
        Assert.False(box.IsDialogActive());
        Assert.True(DialogManager.singleton.IsDialogRead(talk));

        GameHost.Frames(240);
        Assert.False(CinematicManager.isInCinematic);
    }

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
