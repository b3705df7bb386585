/*
 * The tests reset the store's achievements, start a run and drive it with console cheats and typed
 * inputs, then read the unlocks through Unlocked. Each achievement is asserted locked just before
 * the action that should unlock it, so the unlock is tied to that action. The forge test instead
 * follows the player through the secret room's elements and checks their effects on pause,
 * position and sprites.
 */
using System.Linq;
using Host;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Achievements of the list, each unlocked by play through its own event and filter, up to the
/// store; and level elements that the rooms hold, acting in play.
/// </summary>
public class JoinedAchievementsTests : RunPlay
{
    [Fact]
    public void BuyingTheWeaponContractsAndReadingTheKeepersWordsUnlockTheirAchievements()
    {
        SteamUserStats.ResetAll(true);
        StartRun();
        Type("cheat LoadWorld Lobby", "wait 360");
        // Multiplying before the integer division keeps the whole price of three contracts;
        // dividing first would lose any remainder three times.
        for (int i = 0; i < 3 * ContractsData.ContractPrice / EconomyScene.SoulBagValue; i++)
        {
            Type("cheat SpawnPickable " + EconomyScene.SoulBagKey);
        }
        // The spawned bags need time to be picked up before the contractor is reached.
        Type("wait 420");
        LobbyTests.Walk(Lobby.ContractorX);
        // The first Interact only opens the contractor's menu; the second buys, so the achievement
        // stays locked until then.
        Type("Interact", "wait 30");
        Assert.False(Unlocked(RunAchievements.BuyContract));
        Type("Interact", "wait 60");
        Assert.True(Unlocked(RunAchievements.BuyContract));
        Assert.False(Unlocked("BUY_ALL_CAPES"));
        // Down selects the tab's next contract: the spell's, then the cape's.
        Type("-UIVertical", "Interact", "wait 60", "-UIVertical", "Interact", "wait 60", "UICancel", "wait 30");
        Assert.True(Unlocked("BUY_ALL_SPELLS"));
        Assert.True(Unlocked("BUY_ALL_CAPES"));

        Assert.False(Unlocked(RunAchievements.ReadQuinn));
        LobbyTests.Walk(Lobby.KeeperX);
        Type("Interact", "wait 30", "Validate", "wait 30", "Validate", "wait 60");
        Assert.True(Unlocked(RunAchievements.ReadQuinn));
    }

    [Fact]
    public void KillingTheMiniBossUnlocksTheThanagersAchievement()
    {
        SteamUserStats.ResetAll(true);
        StartRun();
        Type("cheat GoToLevelMiniBoss", "wait 300", "-Horizontal 50");
        // Single throws unless exactly one controller carries the Thanager tag.
        Transform boss = Object.FindObjectsOfType<MagicCustomController>().Single(c => c.controllerTags.Contains(RunAchievements.Thanager)).transform;
        // The boss, pushed back by each hit, is followed and struck until it dies.
        for (int i = 0; i < 80 && !Unlocked(RunAchievements.KillThanagers); i++)
        {
            // The player steps left only when more than 1.5 units right of the boss, keeping it in
            // reach; the loop ends after 80 swings or once unlocked.
            if (Player.transform.position.x - boss.position.x > 1.5f)
            {
                Type("-Horizontal 4");
            }
            Type("Attack", "wait 15");
        }
        Assert.True(Unlocked(RunAchievements.KillThanagers));
        // Besides the store, player 0's achievement data must record the kill.
        Assert.Contains(RunAchievements.Thanager, DeathApPlayerData.Instance.GetAchievementData(0).killedThanagers);
    }

    [Fact]
    public void InTheForgesSecretRoomTheInfoPointShowsItsTutorialADashBreaksTheDoorAndTheHitFlowerExplodes()
    {
        StartRun();
        Type("cheat GoToLevelForge", "wait 300", "-Horizontal 50", "Interact", "wait 120");
        // Over the room's prop, then to the info point.
        LobbyTests.Walk(RunRooms.SecretPropX + 0.9f);
        // The jump carries the player over the prop before walking on.
        Type("Jump 25", "-Horizontal 15", "wait 60");
        LobbyTests.Walk(0f);
        Type("Interact", "wait 10");
        // Interacting both shows the info point's tutorial and pauses the game; Validate resumes
        // it.
        Assert.True(Object.FindObjectOfType<SimpleGPE>().onNearUI.IsDisplay && PauseManager.IsPaused);
        Type("wait 40", "Validate", "wait 10");
        Assert.False(PauseManager.IsPaused);

        DashableDestroyableDoorBehavior door = Object.FindObjectOfType<DashableDestroyableDoorBehavior>();
        LobbyTests.Walk(RunRooms.SecretDoorX + 0.8f);
        Assert.False(door.IsDoorOpen);
        Assert.True(Player.transform.position.x > RunRooms.SecretDoorX);
        Type("-Horizontal 3", "Skill", "wait 40");
        Assert.True(door.IsDoorOpen);
        Assert.True(Player.transform.position.x < RunRooms.FlowerX);

        TriggerExploderBehaviour flower = Object.FindObjectOfType<TriggerExploderBehaviour>();
        Assert.Equal("Flower", flower.spriteRenderer.sprite.name);
        LobbyTests.Walk(RunRooms.FlowerX - 1.2f);
        // A second hit before it explodes doesn't explode it again.
        Type("Horizontal 1", "Attack", "wait 20", "Attack", "wait 40");
        // Exactly one fight zone at the flower means the second hit made no second explosion.
        Assert.Single(Object.FindObjectsOfType<ActivatableFightCollider>(), z => z.name.StartsWith("FightZone") && Vector3.Distance(z.transform.position, flower.transform.position) < 0.1f);
        Assert.Equal("Bud", flower.spriteRenderer.sprite.name);
    }
}
