using System.Linq;
using Host;
using Magic.UI;
using UnityEngine;
using Xunit;

/// <summary>A run played to its shop floor, which the console loads; money bags the console spawns.</summary>
public abstract class ShopPlay : RunPlay
{
    public static int Gold => PlayerData.instance.GetCollectibleCount(0, CollectibleType.GOLD);

    protected GameObject ShopRoom()
    {
        StartRun();
        Type("cheat GoToLevelShop", "wait 600");
        return Player.gameObject;
    }

    protected static void Money(int bags)
    {
        for (int i = 0; i < bags; i++)
        {
            Type("cheat SpawnPickable " + EconomyScene.SoulBagKey);
        }
        Type("wait 240");
    }

    /// <summary>From the arrival, the shop's menu opened on its first slot (the upgrade is left of it).</summary>
    protected static void ShopMenu()
    {
        Type("Horizontal 75", "Interact");
    }
}

public class EconomyTests : ShopPlay
{
    private static string Counted(GameObject player) => player.GetComponent<PlayerUIBehavior>().CurrencyUI.currencies[0].currencyText.text;

    [Fact]
    public void ShopRefusesWhatCannotBePaidAndSellsALifePodAndASpell()
    {
        GameObject player = ShopRoom();
        DAShopItemTrigger[] slots = Object.FindObjectsOfType<DAShopItemTrigger>().OrderBy(s => s.transform.position.x).ToArray();
        Assert.Equal(new[] { "LifePod", "Curse", "Spell", "RandomSpell" }, slots.Select(s => s.AssociatedBuyableItem.name));
        Money(2);
        Assert.Equal("10", Counted(player));

        ShopMenu();
        GameHost.Input("UIValidate");
        Assert.False(slots[0].IsBuyed);
        Assert.Equal(10, Gold);

        Money(12);
        GameHost.Input("UIValidate");
        Assert.True(slots[0].IsBuyed);
        Assert.Equal(10 + 60 - EconomyRoom.LifePodPrice, Gold);

        // The life pod bought, the curse is selected; the spell is next.
        Type("UIHorizontal", "UIValidate", "wait 10");
        Assert.True(slots[2].IsBuyed);
        Assert.Equal(0, Gold);
        Assert.Same(ProgressionData.Spells[0], player.GetComponent<PlayerMeleeFightComponent>().CurrentAdditionalWeapon1.weaponFlag);
    }

    [Fact]
    public void AnEnemyKilledByAChargedAttackDropsMoneyAndAnimaThatHeals()
    {
        GameObject player = ShopRoom();
        ClassicHealthManager life = player.GetComponent<ClassicHealthManager>();
        AnimaManager anima = player.GetComponent<AnimaManager>();
        ClassicHealthManager enemy = Object.FindObjectsOfType<BasicObjectSpawner>().Single(s => s.category == EconomyRoom.EnemyCategory).SpawnedObj[0].GetComponent<ClassicHealthManager>();

        // Near the enemy, which comes to hit the player.
        GameHost.Input("-Horizontal 140");
        GameHost.Input("wait 200");
        Assert.True(life.CurrentLife < life.CurrentMaxLife);
        // A first swing (10 of its 30), then the held attack charges and its release (30) kills.
        GameHost.Input("Attack 70");
        GameHost.Input("wait 20");
        Assert.True(enemy.IsDead);

        GameHost.Input("Horizontal 60");
        GameHost.Input("wait 240");
        // The bag of its reward, and any money the floor gave it.
        Assert.True(Gold >= EconomyScene.SoulBagValue);
        Assert.Equal(Gold.ToString(), Counted(player));
        // A charge from the enemy's reward, one from the vial behind it that the swing broke.
        Assert.Equal(2, anima.AnimaCount);
        float hurt = life.CurrentLife;
        GameHost.Input("AnimaHold");
        Assert.Equal(1, anima.AnimaCount);
        Assert.Equal(Mathf.Min(hurt + 25f, life.CurrentMaxLife), life.CurrentLife);
    }

    [Fact]
    public void AHitContainerPopsItsTextAndTheSoulsItDropsAreToldOnTheHud()
    {
        ShopRoom();
        InGameNotificationUI notification = (InGameNotificationUI)UIModuleManager.singleton.GetModule("InGameNotificationUI");
        GameHost.Input("Horizontal 121");
        GameHost.Input("Attack");
        GameHost.Input("wait 30");
        DAFeedbackTextBehaviour text = Assert.Single(Object.FindObjectsOfType<DAFeedbackTextBehaviour>());
        Assert.True(text.artTransform.localPosition.y > 0.3f);
        Assert.False(notification.IsDisplay);

        GameHost.Input("wait 60");
        Assert.True(notification.IsDisplay);
        Assert.Equal("Found <color=#000000FF>a good soul</color>", notification.notificationText.text);
    }
}
