using Host;
using Steamworks;
using Xunit;

/// <summary>The forge's and the contractor's achievements, unlocked by play up to the store.</summary>
public class ForgeAchievementsPlayTests : ShopPlay
{
    [Fact]
    public void TheForgesUpgradeAndTransformationAndTheWeaponContractsUnlockedSpellUnlockTheirAchievements()
    {
        SteamUserStats.ResetAll(true);
        ShopRoom();
        Money(25);
        // A good soul from the soul container, then the forge: a level for money, the next scythe for the soul.
        Type("Horizontal 140", "Attack", "wait 240", "Horizontal 35", "Interact", "wait 90", "UIXmenu 150");
        Assert.True(Unlocked("UPGRADE_WEAPON"));
        Assert.False(Unlocked("TRANSFORM_SCYTHE"));
        Type("UINext", "wait 60", "UIHorizontal", "UIValidate 90");
        Assert.True(Unlocked("TRANSFORM_SCYTHE"));

        // The weapon contract unlocks the third spell as the contractor's menu closes.
        Type("wait 60", "Pause", "wait 30", "cheat LoadWorld Lobby", "wait 360");
        Money(ContractsData.ContractPrice / EconomyScene.SoulBagValue);
        LobbyTests.Walk(Lobby.ContractorX);
        Type("Interact", "wait 30", "Interact", "wait 30");
        Assert.False(Unlocked("UNLOCK_ITEM"));
        Type("UICancel", "wait 30");
        Assert.True(Unlocked("UNLOCK_ITEM"));
        Assert.True(UnlockedItemManager.singleton.IsItemUnlocked(ProgressionData.Spells[2]));
    }
}
