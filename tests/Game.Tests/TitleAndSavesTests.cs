/*
 * Plays from the title: saving and reloading, option choosers and key rebinding, the cursor and
 * map zoom while paused, the credits and the report form, achievements through a reboot, and the
 * lobby after a reload. Menu entries are reached by counting vertical pushes from the default
 * selection, so these tests depend on the order of the menu entries. The recurring Jump,
 * UIValidate, wait, UIValidate sequence passes the title and loads the slot.
 */
using System.IO;
using System.Linq;
using Host;
using Magic.RoomEditor;
using Magic.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The title, the saves, the options, the pause menu, the credits and the report form, from the start.</summary>
public class TitleAndSavesTests : RunPlay
{
    [Fact]
    public void ASaveMadeOnTheFightFloorReloadsOnThatFloorAfterTheQuitsQuestion()
    {
        StartRun();
        ToFloor("Fight");
        string room = Object.FindObjectOfType<RoomData>().gameObject.scene.name;
        Assert.Contains(room, RunData.FightRooms);
        // Quit asks its question first.
        Type("Pause", "wait 2", "UIVertical", "UIValidate");
        Assert.Equal("Quit to the title screen?", Object.FindObjectOfType<ConfirmWindow>().descriptionText.text);
        // Confirming quits to the title, and the slot is loaded again; the player must come back
        // in the same fight room.
        Type("UIValidate", "wait 180", "Jump", "UIValidate", "wait 30", "UIValidate", "wait 600");
        Assert.Equal(room, Object.FindObjectOfType<RoomData>().gameObject.scene.name);
    }

    [Fact]
    public void TheChoosersShowTheirValuesAndAReboundKeyShowsItsLetter()
    {
        Boot();
        Type("Jump", "-UIVertical", "UIValidate", "wait 2");
        OptionsMenuUI options = (OptionsMenuUI)UIModuleManager.singleton.GetModule("OptionsMenu");
        // The video panel's resolution chooser must read 1920x1080.
        Assert.Equal("1920x1080", ((OptionsSubMenuPanelVideo)options.CurrentSubMenuInfo.panel).resolutionEntry.valueChooser.valueText.text);
        Type("UINext", "UINext", "UINext", "wait 2");
        Assert.Equal("English", ((OptionsSubMenuPanelLanguage)options.CurrentSubMenuInfo.panel).textLanguageEntry.valueChooser.valueText.text);
        // UIValidate on the selected binding waits for a key, and 'type h' presses H.
        Type("UINext", "wait 2", "UIValidate", "type h", "wait 2");
        Assert.Equal("H", EventSystem.current.currentSelectedGameObject.GetComponent<DAKeyBindingElement>().keyText.text);
    }

    [Fact]
    public void TheCursorHidesInPlayAndTheZoomAxisScalesThePausedMap()
    {
        StartRun();
        Assert.False(Cursor.visible);
        Type("Pause", "wait 2", "Select");
        Assert.True(Cursor.visible);
        RectTransform content = Object.FindObjectOfType<DAMapModule>().mapHandler.mapContent;
        Assert.Equal(1f, content.localScale.x);
        // Zooming in pushes the scale past 1.5; twice that amount outward brings it below 1.
        Type("UIZoom 30");
        Assert.True(content.localScale.x > 1.5f);
        Type("-UIZoom 60");
        Assert.True(content.localScale.x < 1f);
    }

    [Fact]
    public void TheCreditsScrollATextAndASecondReportStartsWithEmptyFields()
    {
        Boot();
        Type("Jump", "-UIVertical", "-UIVertical", "UIValidate", "wait 600");
        RectTransform credits = FirstScene.Splash.creditUI.contentToScroll;
        Assert.Contains("Thank you for playing", credits.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        // A positive y shows that the text has scrolled during the wait.
        Assert.True(credits.anchoredPosition.y > 0f);

        // The first report is typed and sent, then the form is opened again for a second one.
        Type("UICancel", "-UIVertical", "UIValidate", "type Stuck in a wall", "-UIVertical", "-UIVertical", "UIValidate");
        Type("-UIVertical", "-UIVertical", "-UIVertical", "UIValidate");
        // Every input field of the reopened form must be empty.
        Assert.All(UserReportingScript.singleton.form.GetComponentsInChildren<InputField>(), field => Assert.Equal("", field.text));
        Type("type Door stuck", "-UIVertical", "-UIVertical", "UIValidate");
        // Reads every JSON report in the UserReports folder. Exactly one must hold the second
        // text, and it must not also carry the first.
        string[] reports = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "UserReports"), "*.json").Select(File.ReadAllText).ToArray();
        Assert.DoesNotContain("Stuck in a wall", Assert.Single(reports, report => report.Contains("Door stuck")));
    }

    [Fact]
    public void AfterARebootTheStoreStillHoldsTheUnlockedAchievements()
    {
        StartRun();
        // The achievement is read by its prefixed name before and after a new boot, so the unlock
        // must outlast the reboot.
        Steamworks.Data.Achievement started = new Steamworks.Data.Achievement("ACH_" + RunAchievements.StartRun);
        Assert.True(started.State);
        Boot();
        Assert.True(started.State);
    }

    [Fact]
    public void AfterASaveIsLoadedIntoTheLobbyPauseOpensAndAMenuKeepsThePlayerStill()
    {
        StartRun();
        // Quitting to the title from the lobby, then loading the slot again, puts the player back
        // in the lobby.
        Type("cheat LoadWorld Lobby", "wait 600", "Pause", "wait 2", "UIVertical", "UIValidate", "UIValidate", "wait 180");
        Type("Jump", "UIValidate", "wait 30", "UIValidate", "wait 600");
        Assert.Equal("Room_Lobby", Object.FindObjectOfType<RoomData>().gameObject.scene.name);
        PauseMenu pause = (PauseMenu)UIModuleManager.singleton.GetModule("PauseMenu");
        Type("Pause", "wait 2");
        Assert.True(pause.IsPaused);

        // The contractor's menu switches the menu input rule on: the player stays still.
        Type("UICancel", "wait 2");
        LobbyTests.Walk(Lobby.ContractorX);
        Type("Interact", "wait 30", "Interact", "wait 30");
        float x = Player.transform.position.x;
        Type("Horizontal 30");
        // The player must stay within half a unit while the contractor's menu is open.
        Assert.Equal(x, Player.transform.position.x, 0.5f);
    }
    [Fact]
    public void PlayLoadsTheToolSceneAndPlayAfterQuittingStandsOnePlayerInTheLobby()
    {
        Boot();
        // The long wait gives the slot and the tool scene time to load.
        Type("Jump", "UIValidate", "wait 30", "UIValidate", "wait 1200");
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName(FirstScene.ToolScene).isLoaded);
        Type("Pause", "wait 2", "UIVertical", "UIValidate", "UIValidate", "wait 180", "Jump", "UIValidate", "wait 30", "UIValidate", "wait 1200");
        // After quitting and playing again there must be exactly one player, standing near y 0.
        Assert.Single(Object.FindObjectsOfType<PlayerDeathApprenticeControllableController>());
        Assert.Equal(0f, Player.transform.position.y, 0.5f);
    }
}
