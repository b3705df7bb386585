using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class EconomyMoreTests
{
    private static GameObject StartWithPlayer()
    {
        GameHost.Boot(StartTests.NewDataPath());
        TestRoom.Build();
        GameObject player = EconomyPlayer.Spawn(Vector3.zero);
        GameHost.Frames(3);
        return player;
    }

    private static int Gold => DeathApPlayerData.Instance.GetCollectibleCount(0, CollectibleType.GOLD);

    private static void SetGold(int value)
    {
        PlayerData.instance.IncrementCollectibleCount(0, CollectibleType.GOLD, value - Gold);
    }

    [Fact]
    public void FountainSellsAnimaAndItsPriceGrowsWithEachUse()
    {
        GameObject player = StartWithPlayer();
        AnimaManager anima = player.GetComponent<AnimaManager>();
        GPEAnimaFountainBehaviour fountain = EconomyMore.Fountain(new Vector3(1f, 0f, 0f), 30, 20, 1);
        SetGold(60);
        GameHost.Frames(2);
        Assert.Equal("30", fountain.priceText.text);

        GameHost.Press("Interact");
        GameHost.Frames(120);
        Assert.Equal(1, anima.AnimaCount);
        Assert.Equal(30, Gold);
        Assert.Equal("50", fountain.priceText.text);

        GameHost.Press("Interact");
        GameHost.Frames(120);
        Assert.Equal(1, anima.AnimaCount);
        Assert.Equal(30, Gold);
        Assert.Equal(1, DeathApPlayerData.Instance.GetTimesUsedAnimaFountain(0));
    }

    [Fact]
    public void ChooserOffersWeaponsAndTakingOneEquipsItAndRemovesTheOther()
    {
        GameObject player = StartWithPlayer();
        PlayerMeleeFightComponent fight = player.GetComponent<PlayerMeleeFightComponent>();
        Magic.Packages.MagicLoading.Runtime.Loading.MagicAsset pickup = EconomyMore.WeaponPickup();
        EconomyMore.Chooser(new[] { new Vector3(1f, 0.5f, 0f), new Vector3(6f, 0.5f, 0f) }, new[] { pickup, pickup }, ProgressionData.Spells, 1);
        GameHost.Frames(30);
        WeaponCollectibleBehavior[] offered = Object.FindObjectsOfType<WeaponCollectibleBehavior>();
        Assert.Equal(2, offered.Length);
        WeaponCollectibleBehavior near = offered.OrderBy(o => o.transform.position.x).First();
        Flag given = near.WeaponToGiveInfo.weaponFlag;
        Assert.Contains(given, ProgressionData.Spells);

        GameHost.Press("Interact");
        Assert.Same(given, fight.CurrentAdditionalWeapon1.weaponFlag);
        GameHost.Frames(2);
        Assert.Empty(Object.FindObjectsOfType<WeaponCollectibleBehavior>());
    }
}
