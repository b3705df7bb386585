/*
 * Boot-level input tests. Each creates a fresh data folder, skips the splash flag, then feeds
 * typed lines to GameHost that move the player or step through menus. Results are read from the
 * player's transform, from captured console output and from the game options, and each test
 * deletes its data folder at the end.
 */
using System.IO;
using Host;
using UnityEngine;
using Xunit;

public class InputTests
{
    [Fact]
    public void HeldJumpWalkingLeftAndAThrowingCommandFromTheStart()
    {
        string data = StartTests.NewDataPath();
        SplashScreen.justLaunch = false;
        GameHost.Boot(data);
        // Jump leaves the title, the two validates pick Play and then the first slot, and the
        // waits let the run's room load.
        foreach (string line in new[] { "Jump", "UIValidate", "wait 120", "UIValidate", "wait 960" })
        {
            GameHost.Input(line);
        }
        Transform player = PlayerSpawner.GetFirstPlayer().transform;
        Vector3 start = player.position;

        // Holding Jump for 20 frames must lift the player over a metre. After 120 more frames the
        // player is back at the start height, within one decimal.
        GameHost.Input("Jump 20");
        Assert.True(player.position.y > start.y + 1f);
        GameHost.Input("wait 120");
        Assert.Equal(start.y, player.position.y, 1);
        GameHost.Input("-Horizontal 20");
        Assert.True(player.position.x < start.x - 1f);
        // After the weapon command, walking right must still bring the player back past the point
        // one metre left of the start.
        GameHost.Input("cheat GiveRandomWeapons");
        GameHost.Input("Horizontal 20");
        Assert.True(player.position.x > start.x - 1f);
        Directory.Delete(data, true);
    }

    [Fact]
    public void TheScreenShowsMenusAndSelectionAndLeftAndRightStepTheSelectedSliderAndValueChooser()
    {
        string data = StartTests.NewDataPath();
        SplashScreen.justLaunch = false;
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        StringWriter screen = new StringWriter();
        TextWriter console = System.Console.Out;
        // Console output is captured to read what the host prints on each screen change. It is
        // restored before asserting.
        System.Console.SetOut(screen);
        GameHost.Boot(data);
        foreach (string line in new[] { "Jump", "-UIVertical", "UIValidate", "UINext", "-UIHorizontal", "-UIHorizontal" })
        {
            GameHost.Input(line);
        }
        System.Console.SetOut(console);
        // Carriage returns are stripped so the expected text, joined with \n, matches on any
        // platform.
        string shown = screen.ToString().Replace("\r", "");
        Assert.Contains("text Version: V.1.0.0\nselected: Play\nselected: Options\nshown: OptionsMenu", shown);
        Assert.Contains("hidden: OptionsVideo\nshown: OptionsSound\nselected: GeneralVolume", shown);
        Assert.Equal(0.8f, GameOption.GetGeneralVolume(), 3);

        // Two UINext steps reach the language chooser, and UIHorizontal steps it from English to
        // French. The language is then set back, because it is shared static state.
        GameHost.Input("UINext");
        GameHost.Input("UINext");
        GameHost.Input("UIHorizontal");
        Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        Directory.Delete(data, true);
    }
}
