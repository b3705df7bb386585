using System.IO;
using Host;
using Magic.UI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MenuTests
{
    private const int OptionsButton = 1;
    private const int CreditsButton = 2;
    private const int ReportButton = 3;

    /// <summary>Boots past the logos and presses a button: the main menu shows.</summary>
    private static SplashScreen MainMenu(string dataPath)
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(dataPath);
        GameHost.Press("Jump");
        return FirstScene.Splash;
    }

    /// <summary>Selects the control and submits it, as the UI input module does.</summary>
    private static void Submit(GameObject control)
    {
        EventSystem.current.SetSelectedGameObject(control);
        GameHost.Press("UIValidate");
    }

    private static OptionsMenuUI OpenOptions(SplashScreen splash)
    {
        Submit(splash.menuButtons[OptionsButton].gameObject);
        GameHost.Frame();
        return (OptionsMenuUI)UIModuleManager.singleton.GetModule("OptionsMenu");
    }

    [Fact]
    public void VideoOptionIsAppliedSavedAndReadBackAtTheNextLaunch()
    {
        string data = StartTests.NewDataPath();
        Screen.SetResolution(1920, 1080, true);
        OptionsMenuUI options = OpenOptions(MainMenu(data));
        OptionsSubMenuPanelVideo video = (OptionsSubMenuPanelVideo)options.CurrentSubMenuInfo.panel;
        Assert.True(options.IsDisplay);

        video.resolutionEntry.valueChooser.Step(-1);
        GameHost.Press("UIYmenu");
        Assert.Equal(1600, Screen.width);
        Assert.Equal(900, Screen.height);

        GameHost.Press("UICancel");
        Assert.False(options.IsDisplay);
        Assert.True(FirstScene.Splash.menuFolder.activeSelf);

        Screen.SetResolution(1920, 1080, true);
        MainMenu(data);
        GameHost.Frames(2);
        Assert.Equal(1600, Screen.width);
    }

    [Fact]
    public void UnappliedVideoChangeAsksBeforeLeavingTheTabAndNoDiscardsIt()
    {
        Screen.SetResolution(1920, 1080, true);
        OptionsMenuUI options = OpenOptions(MainMenu(StartTests.NewDataPath()));
        OptionsSubMenuPanelVideo video = (OptionsSubMenuPanelVideo)options.CurrentSubMenuInfo.panel;

        video.resolutionEntry.valueChooser.Step(-1);
        GameHost.Press("UINext");
        Assert.Same(video, options.CurrentSubMenuInfo.panel);
        ConfirmWindow confirm = Object.FindObjectOfType<ConfirmWindow>();
        Assert.True(confirm.IsDisplay);
        Assert.True(options.IsInputDisabled);

        GameHost.Press("UICancel");
        Assert.IsType<OptionsSubMenuPanelSound>(options.CurrentSubMenuInfo.panel);
        Assert.Equal(1920, Screen.width);
        Assert.True(options.IsDisplay);
    }

    [Fact]
    public void VolumeAndLanguageApplyAtOnceAndAreKept()
    {
        string data = StartTests.NewDataPath();
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        OptionsMenuUI options = OpenOptions(MainMenu(data));
        GameHost.Press("UINext");
        OptionsSubMenuPanelSound sound = (OptionsSubMenuPanelSound)options.CurrentSubMenuInfo.panel;
        sound.musicVolume.slider.value = 0.25f;
        GameHost.Frame();
        FMODUnity.RuntimeManager.GetBus(GameOption.musicBusPath).getVolume(out float heard);
        Assert.Equal(0.25f, heard);

        GameHost.Press("UINext");
        GameHost.Press("UINext");
        OptionsSubMenuPanelLanguage language = (OptionsSubMenuPanelLanguage)options.CurrentSubMenuInfo.panel;
        Assert.Equal("Languages/English", language.textLanguageEntry.GetStringValue());
        language.textLanguageEntry.valueChooser.Step(1);
        Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
        GameHost.Press("UICancel");

        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        MainMenu(data);
        GameHost.Frames(2);
        Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal(0.25f, GameOption.GetMusicVolume());
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
    }

    [Fact]
    public void RemappedKeyPressesTheActionAndStaysRemapped()
    {
        string data = StartTests.NewDataPath();
        OptionsMenuUI options = OpenOptions(MainMenu(data));
        for (int i = 0; i < 4; i++)
        {
            GameHost.Press("UINext");
        }
        OptionsSubMenuPanelControls controls = (OptionsSubMenuPanelControls)options.CurrentSubMenuInfo.panel;
        GameHost.Frame();
        DAKeyBindingElement jumpRow = EventSystem.current.currentSelectedGameObject.GetComponent<DAKeyBindingElement>();
        Assert.Equal(RewiredActions.Jump, jumpRow.Info.ActionID);
        Assert.Equal("Space", jumpRow.keyText.text);

        GameHost.Press("UIValidate");
        Assert.True(options.IsInputDisabled);
        ReInput.PressKey(KeyCode.Delete);
        GameHost.Frame();
        ReInput.ReleaseKey(KeyCode.Delete);
        GameHost.Frames(2);
        Assert.False(options.IsInputDisabled);
        Assert.Equal("Delete", jumpRow.keyText.text);

        Assert.True(KeyPressesJump(KeyCode.Delete));
        Assert.False(KeyPressesJump(KeyCode.Space));
        GameHost.Press("UICancel");
        Assert.False(options.IsDisplay);

        MainMenu(data);
        GameHost.Frames(2);
        Assert.True(KeyPressesJump(KeyCode.Delete));
        Assert.False(KeyPressesJump(KeyCode.Space));
    }

    private static bool KeyPressesJump(KeyCode key)
    {
        ReInput.PressKey(key);
        bool down = ReInput.players.GetPlayer(0).GetButtonDown(RewiredActions.Jump);
        GameHost.Frame();
        ReInput.ReleaseKey(key);
        GameHost.Frame();
        return down;
    }

    [Fact]
    public void CreditsScrollToTheEndThenGiveTheMenuBack()
    {
        SplashScreen splash = MainMenu(StartTests.NewDataPath());
        Submit(splash.menuButtons[CreditsButton].gameObject);
        Assert.True(splash.creditUI.IsDisplay);
        Assert.False(splash.menuFolder.activeSelf);

        GameHost.Frames(60 * 10);
        float halfway = splash.creditUI.contentToScroll.anchoredPosition.y;
        Assert.True(halfway > 0f);
        Assert.True(splash.creditUI.IsDisplay);

        GameHost.Frames(60 * 14);
        Assert.False(splash.creditUI.IsDisplay);
        Assert.True(splash.creditUI.contentToScroll.anchoredPosition.y > halfway);
        Assert.True(splash.menuFolder.activeSelf);
        Assert.Same(splash.menuButtons[CreditsButton].gameObject, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void BackSkipsTheMenuCredits()
    {
        SplashScreen splash = MainMenu(StartTests.NewDataPath());
        Submit(splash.menuButtons[CreditsButton].gameObject);
        GameHost.Frames(30);
        GameHost.Press("UICancel");
        Assert.False(splash.creditUI.IsDisplay);
        Assert.True(splash.menuFolder.activeSelf);
    }

    [Fact]
    public void BugReportFormWritesTheReportAndGivesTheMenuBack()
    {
        SplashScreen splash = MainMenu(StartTests.NewDataPath());
        UserReportingScript reporting = UserReportingScript.singleton;
        Submit(splash.menuButtons[ReportButton].gameObject);
        Assert.Equal(UserReportingScript.ReportState.ShowingForm, reporting.State);
        Assert.True(reporting.form.activeSelf);
        Assert.False(splash.menuFolder.activeSelf);

        reporting.SetSummary("Stuck in a wall");
        reporting.SetDescription("After the dash");
        Submit(reporting.form.transform.Find("Submit").gameObject);

        Assert.Equal(UserReportingScript.ReportState.None, reporting.State);
        Assert.False(reporting.form.activeSelf);
        Assert.True(splash.menuFolder.activeSelf);
        string folder = Unity.Cloud.UserReporting.Plugin.UnityUserReporting.CurrentClient.Endpoint;
        string report = File.ReadAllText(Assert.Single(Directory.GetFiles(folder, "*.json"), f => File.ReadAllText(f).Contains("Stuck in a wall")));
        Assert.Contains("After the dash", report);
    }

    [Fact]
    public void PauseStopsTimeShowsMenuAndMapAndResumes()
    {
        GameHost.Boot(StartTests.NewDataPath());
        TestRoom.Build();
        PlayerPrefab.Spawn(Vector3.zero);
        GameHost.Frames(3);
        PauseMenu pause = (PauseMenu)UIModuleManager.singleton.GetModule("PauseMenu");
        GameMenu menu = Object.FindObjectOfType<GameMenu>();

        GameHost.Press("Pause");
        Assert.True(pause.IsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(menu.IsDisplay);

        GameHost.Press("Select");
        DAMapModule map = Object.FindObjectOfType<DAMapModule>();
        Assert.True(map.IsDisplay);
        Assert.False(menu.IsDisplay);

        GameHost.Press("UICancel");
        GameHost.Frame();
        Assert.False(pause.IsPaused);
        Assert.False(map.IsDisplay);
        Assert.Equal(1f, Time.timeScale);
    }
}
