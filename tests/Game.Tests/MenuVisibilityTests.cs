using System;
using System.IO;
using System.Linq;
using Host;
using Magic.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Hidden menus neither show nor act; the HUD's bars and the data's texts show.</summary>
public class MenuVisibilityTests : RunPlay
{
    /// <summary>What the screen prints while the lines are typed.</summary>
    private static string Screen(params string[] lines)
    {
        StringWriter screen = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(screen);
        try
        {
            Type(lines);
        }
        finally
        {
            Console.SetOut(console);
        }
        return screen.ToString();
    }

    /// <summary>Active, with no canvas group at alpha 0 above it.</summary>
    private static bool OnScreen(Component widget)
    {
        for (Transform current = widget.transform; current != null; current = current.parent)
        {
            if (current.GetComponents<CanvasGroup>().Any(g => g.enabled && g.alpha <= 0f))
            {
                return false;
            }
        }
        return widget.gameObject.activeInHierarchy;
    }

    [Fact]
    public void HiddenTabsAndTheEncyclopediaStayOffScreenAndQuietAndTheBarsShow()
    {
        Boot();
        string screen = Screen("Jump", "UINext", "UIPrevious", "UIValidate", "wait 120", "UIValidate", "wait 960", "UINext");
        Assert.DoesNotContain("pageText", screen);
        Assert.DoesNotContain("foundCountText", screen);

        // The life and mana bars show.
        HUDLink hud = UnityEngine.Object.FindObjectOfType<HUDLink>();
        Assert.True(OnScreen(hud.lifeBartolink.mainBar));
        Assert.True(OnScreen(hud.manaBartolink.mainBar));

        // Every tab in turn, back to the game menu: only it shows; its stats panel closes onto its buttons.
        PauseMenu pause = (PauseMenu)UIModuleManager.singleton.GetModule("PauseMenu");
        GameMenu menu = (GameMenu)pause.tabList[0].tabModule;
        Type("Pause", "wait 5", "UINext", "UINext", "UINext", "UINext", "UINext", "wait 5");
        Assert.True(OnScreen(menu.resumeButton));
        for (int i = 1; i < pause.tabList.Length; i++)
        {
            Assert.DoesNotContain(pause.tabList[i].tabModule.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true), t => !string.IsNullOrEmpty(t.text) && OnScreen(t));
        }
        Type("UIYmenu", "wait 5", "UIYmenu", "wait 5");
        Assert.Equal(menu.resumeButton.gameObject, EventSystem.current.currentSelectedGameObject);

        // Quitting to the title after the forge tab was open logs nothing of the forge.
        screen = Screen("-UIVertical", "-UIVertical", "-UIVertical", "UIValidate", "wait 5", "UIValidate", "wait 300");
        Assert.Contains("text Version", screen);
        Assert.DoesNotContain("ForgeUI", screen);
    }

    [Fact]
    public void AfterTheCurseGiverAndTheForgeTheirTabsOnlyShowAndHiddenCardsSpendNothing()
    {
        StartRun();
        PauseMenu pause = (PauseMenu)UIModuleManager.singleton.GetModule("PauseMenu");
        CurseCardSelectionUI cards = pause.GetComponentInChildren<CurseCardSelectionUI>(true);
        Type("cheat GoToLevelShop", "wait 600", "cheat AddCurseReroll 1", "-Horizontal 70");
        Assert.Contains("text curseTitle: Branch", Screen("Interact", "wait 90"));
        Type("UICancel", "wait 60");
        Assert.False(pause.IsPaused);
        Type("UIXmenu", "wait 60");
        Assert.Equal(1, PlayerData.instance.GetCollectibleCount(0, WeaponsScreens.CurseRerollType));

        // The curses tab shows the tree alone: no card to take.
        Type("Pause", "wait 5", "UIPrevious", "wait 30", "UIValidate", "wait 60");
        Assert.True(cards.Cursetree.IsDisplay);
        Assert.False(cards.IsDisplay);
        Assert.DoesNotContain(cards.Cursetree.GetComponentsInChildren<CurseItemUI>(), i => i.AssociatedNode.isUnlock);

        // The forge used at its stand, its tab opens read-only.
        Type("Pause", "wait 30", "Horizontal 245", "Interact", "wait 90", "UICancel", "wait 30", "Pause", "wait 5", "UIPrevious", "UIPrevious", "wait 5");
        ForgeUI forge = (ForgeUI)pause.tabList[3].tabModule;
        Assert.True(forge.IsDisplay);
        Assert.Equal(ForgeUI.DisplayMode.ReadOnly, forge.CurrentDisplayMode);
    }

    [Fact]
    public void TheDataTextsPrintInTheGameMenuTheGuideTheDeathScreenAndTheLobby()
    {
        StartRun();
        string screen = Screen("Pause", "wait 5", "UINext", "UINext", "wait 5", "Pause", "wait 30");
        Assert.Contains("text Difficulty: Difficulty 0", screen);
        Assert.Contains("text Text: A run goes down the floors", screen);

        // Killed by the boss: the challenge row's title and the level-up reward row.
        screen = Screen("cheat LoadWorldBoss", "wait 700", "Horizontal 40", "wait 60", "Validate", "wait 30", "Validate", "wait 60", "Horizontal 50", "wait 900", "Cancel", "Validate", "wait 300");
        Assert.Contains("text title: Difficulty", screen);
        Assert.Contains("text Text: Gold gain +10%", screen);

        // In the lobby, the difficulty's tile and the bubble talker's words.
        screen = Screen("Validate", "wait 180", "Horizontal 160", "wait 10", "-Horizontal 460", "wait 120");
        Assert.Contains("text tile: Difficulty 0", screen);
        Assert.Contains("text Text: One", screen);
    }
}
