/*
 * Resets every Steam stat and achievement, then plays through the shop and the lobby. Each weapon
 * achievement is checked as locked just before the action that unlocks it, and as set right after.
 */
using Host;
using Steamworks;
using Xunit;

/// <summary>The weapon achievements, unlocked by play up to the store.</summary>
public class WeaponAchievementsPlayTests : ShopPlay
{
    [Fact]
    public void ASpellBoughtIntoAFreeSlotUnlocksEquipWeaponAndOneRecycledInTheLobbyUnlocksRecycleWeapon()
    {
        // The true argument also clears achievements, so the False checks below don't depend on
        // what earlier tests unlocked.
        SteamUserStats.ResetAll(true);
        ShopRoom();
        Money(8);
        Assert.False(Unlocked("EQUIP_WEAPON"));
        ShopMenu();
        Type("UIHorizontal", "wait 10", "UIHorizontal", "wait 10", "UIValidate", "wait 30", "UICancel");
        Assert.True(Unlocked("EQUIP_WEAPON"));

        Type("cheat LoadWorld Lobby", "wait 360");
        LobbyTests.Walk(Lobby.ShowRoomX);
        // The show room equips a spell here so that the recycler has a weapon to take.
        Type("Interact", "UINext", "-UIVertical", "UIValidate", "UICancel");
        LobbyTests.Walk(Lobby.RecycleX);
        Assert.False(Unlocked("RECYCLE_WEAPON"));
        Type("Interact", "UIValidate", "wait 30");
        Assert.True(Unlocked("RECYCLE_WEAPON"));
    }
}
