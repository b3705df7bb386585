using System.Collections;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Money, anima, souls and luck in a played run.</summary>
public class EconomyPlayTests : ShopPlay
{
    [Fact]
    public void TheShopFloorReachedByTheElevatorLoadsAndItsEnemyDropsTheMoneyPlannedThere()
    {
        StartRun();
        ToFloor("Fight");
        ToFloor("Forge");
        ToFloor("Shop");
        // The money the manager gave the shop's enemy when the floor loaded.
        IList given = (IList)typeof(MoneyManager).GetField("allMoneyControllers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectOfType<MoneyManager>());
        MoneyManager.ControllerWithMoney enemy = (MoneyManager.ControllerWithMoney)Assert.Single(given);
        ClassicHealthManager life = enemy.spawner.SpawnedObj[0].GetComponent<ClassicHealthManager>();
        Type("-Horizontal 140", "wait 200");
        for (int i = 0; i < 10 && !life.IsDead; i++)
        {
            Type("Attack", "wait 30");
        }
        Type("Horizontal 60", "wait 240");
        Assert.Equal(EconomyScene.SoulBagValue + enemy.moneyAmount + enemy.bonusMoney, Gold);
    }

    [Fact]
    public void StrikingTheVialGivesAChargeAndTheSoulCounterShowsItsDigitsChangedByPlay()
    {
        ShopRoom();
        // Started under its max, the counter got a hundred at the run's start and grows.
        Assert.InRange(SoulCounterManager.singleton.save.soulCounterValue, 640, 99999);
        string[] digits = Object.FindObjectsOfType<SoulCounterNumberUI>().OrderBy(d => d.name).Select(d => d.counterNumber.text).ToArray();
        Assert.Equal("00000", string.Concat(digits.Take(5)));
        Assert.All(digits, d => Assert.Single(d));

        Type("-Horizontal 150", "Attack", "wait 120");
        Assert.Equal(1, Player.GetComponent<AnimaManager>().AnimaCount);
    }

    [Fact]
    public void TheDeathScreensGoldIsThereInTheLobbyWhereADialogReadBringsLuck()
    {
        ShopRoom();
        Type("-Horizontal 140");
        for (int i = 0; i < 40 && !Player.GetComponent<ClassicHealthManager>().IsDead; i++)
        {
            Type("wait 60");
        }
        Type("wait 120", "Cancel", "Validate", "wait 300", "Validate", "wait 180");
        Assert.Equal("Room_Lobby", Object.FindObjectOfType<Magic.RoomEditor.RoomData>().gameObject.scene.name);
        Assert.Equal(40, Gold);

        LootManager loot = Object.FindObjectOfType<LootManager>();
        Assert.Equal(0, loot.LuckManager.CurrentLuckValue);
        LobbyTests.Walk(Lobby.KeeperX);
        Type("Interact", "wait 60", "Validate", "wait 60", "Validate", "wait 10");
        Assert.Equal(10, loot.LuckManager.CurrentLuckValue);
    }
}
