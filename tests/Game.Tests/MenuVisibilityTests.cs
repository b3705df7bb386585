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
}
