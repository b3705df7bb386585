using Host;
using UnityEngine;
using Xunit;

/// <summary>Menus that leave the input as they found it, by play.</summary>
public class MenuInputPlayTests : RunPlay
{
    [Fact]
    public void AfterTwoRunsTheRunSummaryTurnsBackToTheFirstRunsPage()
    {
        StartRun();
        for (int run = 0; run < 2; run++)
        {
            if (run == 1)
            {
                LobbyTests.TakeElevator();
            }
            // Killed by the boss, the death screen read: back in the lobby.
            Type("cheat LoadWorldBoss", "wait 700", "Horizontal 40", "wait 60", "Validate", "wait 30", "Validate", "wait 60", "Horizontal 50", "wait 900", "Cancel", "Validate", "wait 300", "Validate", "wait 180");
        }
        LobbyTests.Walk(Lobby.RunSummaryX);
        Type("Interact");
        StatisticsPanelUI page = Object.FindObjectOfType<RunSummaryNPC>().runSummaryModuleUI.statsPanel;
        Assert.Equal("002", page.titleText.text);
        Type("-Horizontal");
        Assert.Equal("001", page.titleText.text);
        // The summary pages with the moves, which don't walk or dash the player behind it.
        float x = Player.transform.position.x;
        Type("wait 40", "Horizontal", "Skill", "wait 30", "-Horizontal 40");
        Assert.Equal("001", page.titleText.text);
        Assert.Equal(x, Player.transform.position.x);
        Type("Pause", "Horizontal 10");
        Assert.True(Player.transform.position.x > x);
    }

    [Fact]
    public void TheStatsPanelClosedAsTheTabSwitchesLeavesNothingShownAtTheNextPause()
    {
        StartRun();
        Type("Pause", "wait 10", "UIYmenu", "wait 30", "UIYmenu", "UINext", "wait 30", "Pause", "wait 30", "Pause", "wait 30");
        PlayerStatsDetailsUI panel = Object.FindObjectOfType<PlayerStatsDetailsUI>();
        Assert.False(panel.IsDisplay);
        Assert.Equal(0f, panel.CanvasGroup.alpha);
    }

    [Fact]
    public void ARunStartAddsAThousandSoulsAndAFloorChangeNone()
    {
        StartRun();
        int start = SoulCounterManager.singleton.save.soulCounterValue;
        Assert.InRange(start - SoulCounterManager.singleton.data.baseValue, 1000, 1999);
        OpenElevator();
        Type("UIValidate", "wait 600");
        Assert.InRange(SoulCounterManager.singleton.save.soulCounterValue - start, 0, 999);
    }
    [Fact]
    public void AfterTheShopsCurseAndASpellSwappedInThePlayerWalksAndPauses()
    {
        StartRun();
        // The spell lying by the fountain fills the first slot; a hundred gold.
        Type("cheat GoToLevelShop", "wait 600", "-Horizontal 45", "Interact", "wait 30");
        for (int i = 0; i < 20; i++)
        {
            Type("cheat SpawnPickable " + EconomyScene.SoulBagKey);
        }
        // The shop's menu: the curse and a card, the spell, then the random spell through the swap menu; then left.
        Type("wait 300", "Horizontal 120", "Interact", "UIHorizontal", "UIValidate", "wait 90", "UIValidate", "wait 90");
        Type("UIHorizontal", "UIValidate", "wait 30", "UIHorizontal", "UIValidate", "wait 30", "UIValidate", "wait 30", "UICancel");
        Assert.Same(ProgressionData.Spells[1], Player.GetComponent<PlayerMeleeFightComponent>().CurrentAdditionalWeapon2.weaponFlag);
        float x = Player.transform.position.x;
        Type("Horizontal 30", "Pause");
        Assert.True(Player.transform.position.x > x + 2f);
        Assert.True(Magic.UI.UIModuleManager.singleton.GetModule("PauseMenu").IsDisplay);
    }
}
