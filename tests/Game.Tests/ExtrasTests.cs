/*
 * Play tests for the shop's two pickables, for losing a carried soul to an enemy's hit, and for
 * the rest room's collector bonus, spell clearing and race challenge. Each test starts a run
 * through the RunPlay base and drives the game with typed input lines. It then reads the player's
 * gold, carried items and scene objects back through the three helpers below.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class ExtrasTests : RunPlay
{
    /// <summary>
    /// Counts the gold collected by player zero, so an assert on it sees every source of gold the
    /// test triggered since the run began.
    /// </summary>
    private static int Gold => PlayerData.instance.GetCollectibleCount(0, CollectibleType.GOLD);

    private static List<TemporaryItemData> Carried => Player.GetComponent<TemporaryItemHolder>().currentTemporaryItemsCarried;

    /// <summary>
    /// True while any pickable whose data name equals the key is still in the scene; a pickable
    /// that was taken or removed no longer counts.
    /// </summary>
    private static bool Lying(string key) => Object.FindObjectsOfType<BasicPickableBehavior>().Any(p => p.basicData.name == key);

    [Fact]
    public void OfTheShopsTwoPickablesTheOneTakenPaysAndTheOtherGoes()
    {
        StartRun();
        Type("cheat GoToLevelShop", "wait 600");
        // Both pickables must be present before the pick, or the later check that both are gone
        // would prove nothing.
        Assert.True(Lying(PickChoice.CarriedSoulKey) && Lying(PickChoice.MoneyKey));

        // Walking left for 152 frames reaches the money pickable. Taking it must also remove the
        // soul pickable, and nothing may be carried afterwards.
        Type("-Horizontal 152", "Interact", "wait 10");
        Assert.Equal(PickChoice.MoneyValue, Gold);
        Assert.False(Lying(PickChoice.MoneyKey) || Lying(PickChoice.CarriedSoulKey));
        Assert.Empty(Carried);
    }

    [Fact]
    public void ACarriedSoulIsLostToTheEnemysHit()
    {
        StartRun();
        Type("cheat GoToLevelShop", "wait 600");
        Type("-Horizontal 168", "Interact", "wait 10");
        // Assert.Single also fails if the pick added no item or more than one.
        Assert.Equal(PickChoice.CarriedSoulKey, Assert.Single(Carried).name);

        Type("wait 200");
        // The 200 frames let the enemy land a hit, which the lost life proves. The carried soul
        // must then be gone, and no gold is paid for it.
        Assert.True(Player.GetComponent<ClassicHealthManager>().CurrentLife < Player.GetComponent<ClassicHealthManager>().CurrentMaxLife);
        Assert.Empty(Carried);
        Assert.Equal(0, Gold);
    }

    [Fact]
    public void TheRestRoomPaysTheBonusOfAWorldWhereMoneyWasCollected()
    {
        StartRun();
        // The soul bag is spawned and collected in this world, so the rest room has money
        // collected to reward.
        Type("cheat SpawnPickable " + EconomyScene.SoulBagKey, "wait 240");
        Type("cheat LoadWorld Restroom", "wait 600");
        Assert.Equal(EconomyScene.SoulBagValue + RestRoomChallenges.CollectorBonus, Gold);
        // The run has exactly one rest-room challenge, and its first event counter still reads
        // zero after the payout.
        Assert.Equal(0, DA_GameRunManager.singleton.breakroomChallenges.Single().nbEventsReceived[0]);
    }

    [Fact]
    public void ArrivingInTheRestRoomTakesTheRunsSpellsAwayWithoutAnError()
    {
        StartRun();
        // The shop's spell taken, then the elevator to the boss's floor, which keeps it.
        Type("cheat GoToLevelShop", "wait 600", "-Horizontal 45", "Interact", "wait 60", "-Horizontal 140", "Interact", "wait 90", "UIValidate", "wait 600");
        // The spell must be in the first slot before the load, or the null checks below would pass
        // without proving anything.
        Assert.NotNull(Player.GetComponent<PlayerMeleeFightComponent>().CurrentAdditional1WeaponFlag);
        List<string> errors = new List<string>();
        // Collects errors and exceptions logged during the world load only; the handler is removed
        // right after, so later logs are not counted.
        Application.LogCallback log = (message, stack, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                errors.Add(message);
            }
        };
        Application.logMessageReceived += log;
        Type("cheat LoadWorld Restroom", "wait 120");
        Application.logMessageReceived -= log;
        PlayerMeleeFightComponent fight = Player.GetComponent<PlayerMeleeFightComponent>();
        Assert.Null(fight.CurrentAdditional1WeaponFlag);
        Assert.Null(fight.CurrentAdditional2WeaponFlag);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheRestRoomsRaceRunsFromItsStartLineAndPaysAtItsFinish()
    {
        StartRun();
        Type("cheat LoadWorld Restroom", "wait 600");
        ChallengeGPE race = Object.FindObjectOfType<ChallengeGPE>();
        // Holding right for 110 frames crosses the start line, so the race must be running with
        // its go part shown.
        Type("-Horizontal 110");
        Assert.Equal(ChallengeGPE.EState.RUNNING, race.CurrentState);
        Assert.True(race.challengeUI.goPart.activeSelf);

        // Sixty more frames reach the finish. Success pays exactly the race reward, since this run
        // had no other gold, and it shows the event room's door.
        Type("-Horizontal 60");
        Assert.Equal(ChallengeGPE.EState.SUCCEED, race.CurrentState);
        Assert.Equal(RestRoomChallenges.RaceReward, Gold);
        Assert.True(race.eventRoomDoor.activeSelf);
    }
}
