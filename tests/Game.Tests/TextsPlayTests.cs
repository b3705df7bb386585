/*
 * Checks the texts the player sees after localization: a shop item's name and description, the
 * showroom's weapon names on both tabs, and the death screen's attempt status. Shown reads what
 * the TMP_Text beside a Localize component displays.
 */
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using Xunit;

public class TextsPlayTests : RunPlay
{
    private static string Shown(Localize text) => text.GetComponent<TMP_Text>().text;

    [Fact]
    public void AShopItemPrintsItsNameAndDescription()
    {
        StartRun();
        Type("cheat GoToLevelShop", "wait 600", "Horizontal 75", "Interact");
        // Single throws unless exactly one shop panel is displayed.
        DAInGameShopItemUI panel = Object.FindObjectsOfType<DAInGameShopItemUI>().Single(p => p.IsDisplay);
        Assert.Equal("Life pod", panel.nameText.text);
        Assert.Equal("Heals 25 life and gives mana.", panel.descriptionText.text);
    }

    [Fact]
    public void TheShowroomPrintsTheWeaponsNames()
    {
        StartRun();
        Type("cheat LoadWorld Lobby", "wait 360", "-Horizontal 80", "Interact");
        Assert.Contains("Scythe 1", Object.FindObjectsOfType<WeaponShowRoomSlot>().Select(s => Shown(s.weaponName)));
        Type("UINext");
        // After UINext only active slots count, since the other tab's slots stay in the scene.
        Assert.Contains("Spell 1", Object.FindObjectsOfType<WeaponShowRoomSlot>().Where(s => s.isActiveAndEnabled).Select(s => Shown(s.weaponName)));
    }

    [Fact]
    public void TheDeathScreenPrintsTheAttemptsStatus()
    {
        StartRun();
        Type("cheat LoadWorldBoss", "wait 700", "Horizontal 40", "wait 60", "Validate", "wait 30", "Validate", "wait 60", "Horizontal 50");
        // Waits in chunks of 60, up to 20 times, until the boss has killed the player.
        for (int i = 0; i < 20 && !Player.healthManager.IsDead; i++)
        {
            Type("wait 60");
        }
        Type("wait 120");
        // Exactly one death screen must be on display.
        DeathScreenUI screen = Object.FindObjectsOfType<DeathScreenUI>().Single(s => s.IsDisplay);
        Assert.Equal("Failed", Shown(screen.statsPanel.attemptStatus));
    }
}
