using System.Collections.Generic;
using System.Linq;
using Host;
using I2.Loc;
using Magic.UI;
using Rewired;
using UnityEngine;
using Xunit;

public class EconomyTests
{
    public static GameObject StartWithPlayer()
    {
        GameHost.Boot(StartTests.NewDataPath());
        TestRoom.Build();
        GameObject player = EconomyPlayer.Spawn(Vector3.zero);
        GameHost.Frames(3);
        return player;
    }

    public static int Gold => PlayerData.instance.GetCollectibleCount(0, CollectibleType.GOLD);

    internal static void SetGold(int value)
    {
        PlayerData.instance.IncrementCollectibleCount(0, CollectibleType.GOLD, value - Gold);
    }

    private static AddAnimaAction AnimaLoot(int amount)
    {
        AddAnimaAction loot = ScriptableObject.CreateInstance<AddAnimaAction>();
        loot.animaAmount = amount;
        loot.chanceToLoot = 100f;
        loot.onAnimaSpawn = new GameAction[0];
        loot.onRareAnimaSpawn = new GameAction[0];
        return loot;
    }

    [Fact]
    public void ShopRefusesWhatCannotBePaidAndSellsWhatCan()
    {
        GameObject player = StartWithPlayer();
        ClassicHealthManager health = player.GetComponent<ClassicHealthManager>();
        health.ApplyDamage(40f, true);
        float hurt = health.CurrentLife;
        DAInGameShop shop = EconomyShop.Shop(1, new Vector3(1f, 0f, 0f), 1, new BuyableItem[] { EconomyShop.Item("LifePod", 30, EconomyShop.Heal(25f)) });
        SetGold(20);
        GameHost.Frames(2);
        DAShopItemTrigger slot = (DAShopItemTrigger)shop.shopSlotsObjects[0];
        Assert.Equal("LifePod", slot.AssociatedBuyableItem.name);

        GameHost.Press("Interact");
        Assert.False(slot.IsBuyed);
        Assert.Equal(20, Gold);
        Assert.Equal(hurt, health.CurrentLife);

        SetGold(35);
        GameHost.Frames(60);
        GameHost.Press("Interact");
        Assert.True(slot.IsBuyed);
        Assert.Equal(5, Gold);
        Assert.Equal(hurt + 25f, health.CurrentLife);
        Assert.False(slot.itemVisual.activeSelf);
    }

    [Fact]
    public void ShopDrawsItsItemsFromTheLevelSeedAndShowsASlotMorePerShopLevel()
    {
        StartWithPlayer();
        BuyableItem[] items = Enumerable.Range(0, 6).Select(i => (BuyableItem)EconomyShop.Item("Item" + i, 10)).ToArray();
        List<string> Drawn(DAInGameShop shop) => shop.shopSlotsObjects.Select(s => s.AssociatedBuyableItem.name).ToList();

        DAInGameShop shop = EconomyShop.Shop(7, new Vector3(3f, 0f, 0f), 2, items, items, items);
        GameHost.Frames(2);
        Assert.Equal(new[] { true, true, false }, shop.shopSlotsObjects.Select(s => s.gameObject.activeSelf));
        DAInGameShop again = EconomyShop.Shop(7, new Vector3(-6f, 0f, 0f), 2, items, items, items);
        GameHost.Frames(2);
        Assert.Equal(Drawn(shop), Drawn(again));

        DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel = 1;
        DAInGameShop upgraded = EconomyShop.Shop(7, new Vector3(-12f, 0f, 0f), 2, items, items, items);
        GameHost.Frames(2);
        Assert.All(upgraded.shopSlotsObjects, s => Assert.True(s.gameObject.activeSelf));
        DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel = 0;
    }

    [Fact]
    public void ShopUpgradeIsRefusedUnpaidThenSpendsRestocksAndShowsOneSlotMore()
    {
        GameObject player = StartWithPlayer();
        DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel = 0;
        BuyableItem[] items = { EconomyShop.Item("Potion", 10) };
        DAInGameShop shop = EconomyShop.Shop(3, new Vector3(4f, 0f, 0f), 1, items, items);
        DAShopUpgrade upgrade = EconomyShop.Upgrade(shop, new Vector3(1f, 0f, 0f), 50);
        SetGold(40);
        GameHost.Frames(2);
        Assert.False(shop.shopSlotsObjects[1].gameObject.activeSelf);

        GameHost.Press("Interact");
        Assert.Equal(0, DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel);
        Assert.Equal(40, Gold);

        SetGold(55);
        GameHost.Frames(60);
        GameHost.Press("Interact");
        Assert.Equal(1, DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel);
        Assert.Equal(5, Gold);
        Assert.True(shop.UpgradeInProgress);
        GameHost.Frames(120);
        Assert.False(shop.UpgradeInProgress);
        Assert.True(shop.shopSlotsObjects[1].gameObject.activeSelf);
        Assert.True(player.GetComponent<Magic.StateMachine.StateMachine>().IsStateActive("NormalMovement"));
        DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel = 0;
    }

    [Fact]
    public void DiscountedItemCostsHalfItsPriceRoundedDown()
    {
        StartWithPlayer();
        DABuyableItem item = EconomyShop.Item("Potion", 5);
        item.isDiscount = true;
        DAShopItemTrigger slot = EconomyShop.Slot(item, new Vector3(1f, 0f, 0f));
        SetGold(1);
        GameHost.Frames(2);

        GameHost.Press("Interact");
        Assert.False(slot.IsBuyed);

        SetGold(2);
        GameHost.Frames(60);
        GameHost.Press("Interact");
        Assert.True(slot.IsBuyed);
        Assert.Equal(0, Gold);
    }

    [Fact]
    public void LootedAnimaFliesToTheHudThenHealsOnPress()
    {
        GameObject player = StartWithPlayer();
        AnimaManager anima = player.GetComponent<AnimaManager>();
        ClassicHealthManager health = player.GetComponent<ClassicHealthManager>();

        AnimaLoot(1).Action(anima);
        Assert.Equal(0, anima.AnimaCount);
        GameHost.Frames(120);
        Assert.Equal(1, anima.AnimaCount);
        Assert.True(anima.uiAnima.ButtonImage.activeSelf);

        health.ApplyDamage(50f, true);
        float hurt = health.CurrentLife;
        GameHost.Press("AnimaHold");
        Assert.Equal(0, anima.AnimaCount);
        Assert.Equal(hurt + 25f, health.CurrentLife);
        Assert.False(anima.uiAnima.ButtonImage.activeSelf);
    }

    [Fact]
    public void AnimaPastFullStockTurnsANormalChargeRareAndALongHoldSpendsTheRare()
    {
        GameObject player = StartWithPlayer();
        AnimaManager anima = player.GetComponent<AnimaManager>();

        AnimaLoot(EconomyPlayer.MaxAnimaCharge + 1).Action(anima);
        GameHost.Frames(180);
        Assert.Equal(EconomyPlayer.MaxAnimaCharge - 1, anima.AnimaCount);
        Assert.Equal(1, anima.RareAnimaCount);

        ReInput.Press(RewiredActions.AnimaHold);
        GameHost.Frames(30);
        ReInput.Release(RewiredActions.AnimaHold);
        GameHost.Frames(2);
        Assert.Equal(0, anima.RareAnimaCount);
        Assert.Equal(EconomyPlayer.MaxAnimaCharge - 1, anima.AnimaCount);
    }

    [Fact]
    public void CollectedCurrencyCountsUpOnTheHud()
    {
        GameObject player = StartWithPlayer();
        DeathApprenticeCurrencyUI.CurrencyUI counter = player.GetComponent<PlayerUIBehavior>().CurrencyUI.currencies[0];
        int before = Gold;
        ChangeCollectibleAction gain = ScriptableObject.CreateInstance<ChangeCollectibleAction>();
        gain.collectibleType = CollectibleType.GOLD;
        gain.value = 40;

        gain.Action(player.GetComponent<PlayerUIBehavior>());
        Assert.Equal(before + 40, Gold);
        GameHost.Frames(4);
        Assert.True(counter.IsChanging);
        Assert.NotEqual((before + 40).ToString(), counter.currencyText.text);
        GameHost.Frames(300);
        Assert.False(counter.IsChanging);
        Assert.Equal((before + 40).ToString(), counter.currencyText.text);
    }

    [Fact]
    public void SoulsOfADeadEnemyDropAsABagAndSinglesThatFlyToThePlayer()
    {
        StartWithPlayer();
        SetGold(0);
        GameObject deadEnemy = new GameObject("DeadEnemy", typeof(MagicCustomController));
        deadEnemy.transform.position = new Vector3(4f, 0f, 0f);
        SpawnSoulsAction souls = ScriptableObject.CreateInstance<SpawnSoulsAction>();
        souls.soulType = CollectibleType.GOLD;
        souls.spawnValueLimit = EconomyScene.SoulBagValue;

        souls.ActionWithSpecificValue(deadEnemy.GetComponent<MagicCustomController>(), EconomyScene.SoulBagValue + 2);
        List<BasicPickableBehavior> drops = Object.FindObjectsOfType<BasicPickableBehavior>().ToList();
        Assert.Equal(3, drops.Count);
        Assert.Single(drops, d => d.basicData.name == EconomyScene.SoulBagKey);
        Assert.Equal(0, Gold);

        GameHost.Frames(240);
        Assert.Equal(EconomyScene.SoulBagValue + 2, Gold);
        Assert.Empty(Object.FindObjectsOfType<BasicPickableBehavior>());
    }

    [Fact]
    public void DroppedWeaponLevelFollowsTheRunSeedAndTheWorldOdds()
    {
        GameObject player = StartWithPlayer();
        MagicCustomController controller = player.GetComponent<MagicCustomController>();
        LootManager loot = SingletonNoEdit<LootManager>.singleton;
        PlayerData.instance.SetCurrentLevel(RunData.WorldName);
        int world = DALevelManager.singleton.GetCurrentLevelDepth();
        LootManagerData.NaturalUpgradeWeapon odds = new LootManagerData.NaturalUpgradeWeapon { worldLevelIndex = world };
        odds.weaponProbabilityByLevel.Add(new LootManagerData.NaturalUpgradeWeapon.LevelProbability { level = 0, probability = 0.5f });
        odds.weaponProbabilityByLevel.Add(new LootManagerData.NaturalUpgradeWeapon.LevelProbability { level = 1, probability = 0.5f });
        loot.data.naturalWeaponUpgrade.Add(odds);

        DeathApPlayerData.Instance.SetInitialSeed(1234);
        List<int> levels = Enumerable.Range(0, 20).Select(id => loot.GetLevelOfDroppedWeapon(id, controller)).ToList();
        Assert.Equal(levels, Enumerable.Range(0, 20).Select(id => loot.GetLevelOfDroppedWeapon(id, controller)));
        Assert.Contains(0, levels);
        Assert.Contains(1, levels);

        DeathApPlayerData.Instance.SetInitialSeed(99);
        Assert.NotEqual(levels, Enumerable.Range(0, 20).Select(id => loot.GetLevelOfDroppedWeapon(id, controller)));

        PlayerData.instance.SetCurrentLevel("");
        Assert.All(Enumerable.Range(0, 20), id => Assert.Equal(0, loot.GetLevelOfDroppedWeapon(id, controller)));
    }

    [Fact]
    public void SoulCounterGrowsWhileRunningStopsAtItsMaxAndHoldsWhenFrozen()
    {
        // No player: the pause menu would open after the idle time and stop the clock.
        GameHost.Boot(StartTests.NewDataPath());
        SoulCounterManager counter = SingletonNoEdit<SoulCounterManager>.singleton;
        counter.data.baseValue = 0;
        counter.data.maxNumber = 60;
        counter.ApplySavedData();
        Assert.Equal(SoulCounterManager.EState.RUNNING, counter.save.soulCounterState);

        GameHost.Frames(60 * 11);
        Assert.InRange(counter.save.soulCounterValue, 5, 60);
        GameHost.Frames(60 * 60);
        Assert.Equal(60, counter.save.soulCounterValue);

        counter.SetNumber(10);
        counter.ChangeState(SoulCounterManager.EState.FROZEN);
        GameHost.Frames(60 * 30);
        Assert.Equal(10, counter.save.soulCounterValue);
    }

    [Fact]
    public void HudLifeBarFollowsThePlayerAndNotificationsShowThenHide()
    {
        GameObject player = StartWithPlayer();
        ClassicHealthManager health = player.GetComponent<ClassicHealthManager>();
        DeathApprenticeLifeBarUI bar = Assert.IsType<DeathApprenticeLifeBarUI>(health.LifeBar);
        Assert.True(bar.gameObject.activeInHierarchy);

        health.ApplyDamage(health.CurrentMaxLife * 0.4f, true);
        Assert.Equal(0.6f, bar.Ratio, 3);
        Assert.Equal(60f, bar.Life, 3);
        Assert.Equal($"{Mathf.CeilToInt(health.CurrentLife)}/{Mathf.CeilToInt(health.CurrentMaxLife)}", bar.textToFillTMP.text);

        LanguageSourceData terms = new LanguageSourceData();
        terms.AddLanguage("English", "en");
        terms.AddLanguage("French", "fr");
        terms.AddTerm("Test/Found").Languages = new[] { "Found {0}", "Found {0}" };
        terms.AddTerm("Test/Gold").Languages = new[] { "gold", "gold" };
        LocalizationManager.AddSource(terms);
        DisplayNotificationAction notify = ScriptableObject.CreateInstance<DisplayNotificationAction>();
        notify.messageFormat = "Test/Found";
        notify.formatArgument = new[] { "Test/Gold" };
        notify.Action(player.GetComponent<PlayerUIBehavior>());
        InGameNotificationUI notification = (InGameNotificationUI)UIModuleManager.singleton.GetModule("InGameNotificationUI");
        Assert.True(notification.IsDisplay);
        Assert.Equal("Found <color=#000000FF>gold</color>", notification.notificationText.text);
        GameHost.Frames(60 * 4);
        Assert.False(notification.IsDisplay);
    }
}
