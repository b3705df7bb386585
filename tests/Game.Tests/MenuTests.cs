/*
 * Main-menu tests driven by typed input: options changed and kept across a restart, credits
 * scrolling, and bug reports written or dropped. MainMenu boots a data folder past the logos and
 * returns the splash screen. ControlsTab goes from there to the options' controls tab, so a second
 * boot on the same folder reads back what the first one saved.
 */
using System.IO;
using System.Linq;
using Host;
using Magic.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MenuTests
{
    /// <summary>Boots past the logos and presses a button: the main menu shows.</summary>
    private static SplashScreen MainMenu(string dataPath)
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(dataPath);
        GameHost.Input("Jump");
        // Splash is read after this boot, so it belongs to this boot's title screen.
        return FirstScene.Splash;
    }

    /// <summary>The main menu, then down to the Controls tab of the options.</summary>
    private static OptionsMenuUI ControlsTab(string dataPath)
    {
        MainMenu(dataPath);
        // One step up from Play selects Options, and four UINext steps move over to the controls
        // tab. The 2 frames let the tab build its rows.
        StartTests.Inputs("-UIVertical", "UIValidate", "UINext", "UINext", "UINext", "UINext", "wait 2");
        return (OptionsMenuUI)UIModuleManager.singleton.GetModule("OptionsMenu");
    }

    [Fact]
    public void OptionsChangedByInputAreAppliedSavedAndInForceAfterARestart()
    {
        string data = StartTests.NewDataPath();
        MainMenu(data);
        StartTests.Inputs("-UIVertical", "UIValidate", "wait 2");
        OptionsMenuUI options = (OptionsMenuUI)UIModuleManager.singleton.GetModule("OptionsMenu");
        Assert.True(options.IsDisplay);
        // The vsync count before any change, compared after the confirm and again after the
        // restart.
        int vSync = QualitySettings.vSyncCount;

        // An unapplied video change asks before the tab is left; Yes applies it.
        StartTests.Inputs("-UIVertical", "-UIVertical", "UIValidate", "UINext");
        ConfirmWindow confirm = Object.FindObjectOfType<ConfirmWindow>();
        Assert.True(confirm.IsDisplay);
        Assert.Same(confirm.confirmButton, EventSystem.current.currentSelectedGameObject);
        GameHost.Input("UIValidate");
        // Yes applies the vsync change and also moves on to the sound tab that UINext asked for.
        Assert.IsType<OptionsSubMenuPanelSound>(options.CurrentSubMenuInfo.panel);
        Assert.NotEqual(vSync, QualitySettings.vSyncCount);
        float volume = GameOption.GetGeneralVolume();
        GameHost.Input("-UIHorizontal");
        Assert.True(GameOption.GetGeneralVolume() < volume);
        volume = GameOption.GetGeneralVolume();

        // Vibration on the language tab, then Jump rebound to K (Attack special's key, which Validate moves, and Cancel keeps) on the controls tab.
        bool vibration = GameOption.GetVibration();
        StartTests.Inputs("UINext", "UINext", "wait 2", "-UIVertical", "UIValidate", "UINext", "wait 2", "UIValidate", "type k", "wait 2", "UICancel", "wait 2");
        // After Cancel the selection rests on the Jump row, which still shows Space. A second
        // validate with K then rebinds it.
        DAKeyBindingElement jumpRow = EventSystem.current.currentSelectedGameObject.GetComponent<DAKeyBindingElement>();
        Assert.Equal(RewiredActions.Jump, jumpRow.Info.ActionID);
        Assert.Equal("Space", jumpRow.keyText.text);
        StartTests.Inputs("UIValidate", "type k", "UIValidate", "wait 2");
        Assert.Equal("K", jumpRow.keyText.text);
        GameHost.Input("UICancel");
        // Cancel closes the options back to the main menu, and every change must now be saved.
        Assert.False(options.IsDisplay);
        Assert.True(FirstScene.Splash.menuFolder.activeSelf);
        Assert.NotEqual(vibration, GameOption.GetVibration());

        // A new boot on the same folder must show all four changes still in force.
        ControlsTab(data);
        jumpRow = EventSystem.current.currentSelectedGameObject.GetComponent<DAKeyBindingElement>();
        Assert.Equal("K", jumpRow.keyText.text);
        Assert.NotEqual(vibration, GameOption.GetVibration());
        Assert.NotEqual(vSync, QualitySettings.vSyncCount);
        Assert.Equal(volume, GameOption.GetGeneralVolume());
    }

    [Fact]
    public void CreditsScrollThenBackGivesTheMenuBack()
    {
        SplashScreen splash = MainMenu(StartTests.NewDataPath());
        // Two steps up from Play reach Credits, and the menu folder hides while they show.
        StartTests.Inputs("-UIVertical", "-UIVertical", "UIValidate");
        Assert.True(splash.creditUI.IsDisplay);
        Assert.False(splash.menuFolder.activeSelf);

        GameHost.Input("wait 600");
        Assert.True(splash.creditUI.contentToScroll.anchoredPosition.y > 0f);
        Assert.True(splash.creditUI.IsDisplay);

        GameHost.Input("UICancel");
        Assert.False(splash.creditUI.IsDisplay);
        Assert.True(splash.menuFolder.activeSelf);
        // Back selects the third menu button, the one the credits were opened from.
        Assert.Same(splash.menuButtons[2].gameObject, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void BugReportWithTypedTextIsWrittenAndACancelledOneIsNot()
    {
        SplashScreen splash = MainMenu(StartTests.NewDataPath());
        UserReportingScript reporting = UserReportingScript.singleton;
        // Three steps up from Play reach the bug report entry.
        StartTests.Inputs("-UIVertical", "-UIVertical", "-UIVertical", "UIValidate");
        Assert.Equal(UserReportingScript.ReportState.ShowingForm, reporting.State);
        Assert.False(splash.menuFolder.activeSelf);

        // Both fields are typed, then the send button is validated; the form closes and a report
        // file is written.
        StartTests.Inputs("type Stuck in a wall", "-UIVertical", "type After the dash", "-UIVertical", "UIValidate");
        Assert.Equal(UserReportingScript.ReportState.None, reporting.State);
        Assert.False(reporting.form.activeSelf);
        Assert.True(splash.menuFolder.activeSelf);

        StartTests.Inputs("-UIVertical", "-UIVertical", "-UIVertical", "UIValidate", "type Not sent", "UICancel");
        Assert.Equal(UserReportingScript.ReportState.None, reporting.State);
        Assert.True(splash.menuFolder.activeSelf);
        // Reports are JSON files under UserReports in the persistent data path. Exactly one holds
        // the first text, it also holds the second, and none holds the cancelled text.
        string[] reports = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "UserReports"), "*.json").Select(File.ReadAllText).ToArray();
        Assert.Contains("After the dash", Assert.Single(reports, report => report.Contains("Stuck in a wall")));
        Assert.DoesNotContain(reports, report => report.Contains("Not sent"));
    }
}
