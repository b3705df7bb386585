using System.Collections.Generic;
using System.Linq;
using Host;
using Magic.Gameplay.GameRunEvents;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using Xunit;

public class EconomyMoreTests
{
    private static int Gold => DeathApPlayerData.Instance.GetCollectibleCount(0, CollectibleType.GOLD);

    [Fact]
    public void FountainSellsAnimaAndItsPriceGrowsWithEachUse()
    {
        GameObject player = EconomyTests.StartWithPlayer();
        AnimaManager anima = player.GetComponent<AnimaManager>();
        GPEAnimaFountainBehaviour fountain = EconomyMore.Fountain(new Vector3(1f, 0f, 0f), 30, 20, 1);
        EconomyTests.SetGold(60);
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
        GameObject player = EconomyTests.StartWithPlayer();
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

    private static ChangeCollectibleAction GoldGain(int value)
    {
        ChangeCollectibleAction gain = ScriptableObject.CreateInstance<ChangeCollectibleAction>();
        gain.collectibleType = CollectibleType.GOLD;
        gain.value = value;
        return gain;
    }

    private static void GiveAnima(AnimaManager anima, int amount)
    {
        AddAnimaAction loot = ScriptableObject.CreateInstance<AddAnimaAction>();
        loot.animaAmount = amount;
        loot.chanceToLoot = 100f;
        loot.onAnimaSpawn = new GameAction[0];
        loot.onRareAnimaSpawn = new GameAction[0];
        loot.Action(anima);
        GameHost.Frames(150);
    }

    [Fact]
    public void RouletteRefusesWithoutAnimaThenSpendsAChargeAndPaysTheWeightedReward()
    {
        GameObject player = EconomyTests.StartWithPlayer();
        AnimaManager anima = player.GetComponent<AnimaManager>();
        EconomyTests.SetGold(0);
        EconomyExtras.Roulette(new Vector3(1f, 0f, 0f), EconomyExtras.Reward(0, GoldGain(1000)), EconomyExtras.Reward(1, GoldGain(7)));
        GameHost.Frames(2);
        GameHost.Press("Interact");
        GameHost.Frames(60 * 4);
        Assert.Equal(0, Gold);

        GiveAnima(anima, 1);
        Assert.Equal(1, anima.AnimaCount);
        GameHost.Press("Interact");
        Assert.Equal(0, anima.AnimaCount);
        GameHost.Frames(60 * 4);
        Assert.Equal(7, Gold);
    }

    [Fact]
    public void CoolerFailsAtFirstThenSucceedsAsFailuresRaiseTheChanceAndOnlyTakesInputWhileAnimaIsHeld()
    {
        GameObject player = EconomyTests.StartWithPlayer();
        AnimaManager anima = player.GetComponent<AnimaManager>();
        DeathApPlayerData.Instance.ResetAnimaTransformFailed();
        GiveAnima(anima, 2);
        AnimaCoolerManager cooler = EconomyExtras.Cooler(new Vector3(1f, 0f, 0f), new AnimationCurve(new Keyframe(0f, -1f), new Keyframe(1f, 2f)));
        Transform inside = cooler.transform.Find("AnimaInside");
        GameHost.Frames(2);

        GameHost.Press("Interact");
        GameHost.Frames(90);
        Assert.Equal(1, DeathApPlayerData.Instance.GetAnimaTransformFailed());
        Assert.Equal(1, anima.AnimaCount);
        Assert.Equal(0, anima.RareAnimaCount);

        GameHost.Press("Interact");
        GameHost.Frames(150);
        Assert.Equal(0, DeathApPlayerData.Instance.GetAnimaTransformFailed());
        Assert.Equal(0, anima.AnimaCount);
        Assert.Equal(1, anima.RareAnimaCount);
        Assert.False(cooler.inputListener.enabled);
        Assert.NotEqual(cooler.transform.position, inside.position);
        Assert.InRange(inside.position.y - cooler.transform.position.y, -0.5f, 0.5f);
    }

    [Fact]
    public void VialLosesItsAnimaOnceHit()
    {
        GameHost.Boot(StartTests.NewDataPath());
        AnimaVialManager vial = EconomyExtras.Vial(Vector3.zero);
        GameHost.Frames(2);
        Assert.True(vial.ObjectToHideOnDeath[0].activeSelf);
        vial.healthManager.ApplyDamage(1f);
        Assert.False(vial.ObjectToHideOnDeath[0].activeSelf);
    }

    private static RewardManager Rewards(params RewardManagerData.RewardPossibility[] possibilities)
    {
        RewardManager rewards = SingletonNoEdit<RewardManager>.singleton;
        rewards.data.rewardPossibilities.AddRange(possibilities);
        return rewards;
    }

    private static ClassicHealthManager Spawned(BasicObjectSpawner spawner)
    {
        if (spawner is GPEArenaSpawnEnnemies arena)
        {
            arena.SpawnQueued();
        }
        else
        {
            spawner.StartCoroutine(spawner.EffectiveSpawn());
        }
        GameHost.Frames(2);
        return spawner.SpawnedObj.Last().GetComponent<ClassicHealthManager>();
    }

    [Fact]
    public void AWorldEnemyDropsItsRewardTowardThePlayerButAnArenaEnemyDropsNone()
    {
        EconomyTests.StartWithPlayer();
        EconomyTests.SetGold(0);
        Rewards(EconomyExtras.RewardPossibility(1, 3, 1f, AnimationCurve.Constant(0f, 1f, 0f), new MagicAsset(EconomyScene.SoulBagKey)));
        ClassicHealthManager arenaEnemy = Spawned(EconomyExtras.RewardSpawner(new Vector3(-4f, 0f, 0f), 3, true));
        arenaEnemy.ApplyDamage(RunFlowArena.EnemyLife);
        GameHost.Frames(2);
        Assert.Empty(Object.FindObjectsOfType<BasicPickableBehavior>());

        ClassicHealthManager enemy = Spawned(EconomyExtras.RewardSpawner(new Vector3(4f, 0f, 0f), 3, false));
        enemy.ApplyDamage(RunFlowArena.EnemyLife);
        GameHost.Frames(2);
        BasicPickableBehavior drop = Assert.Single(Object.FindObjectsOfType<BasicPickableBehavior>());
        Assert.Equal(EconomyScene.SoulBagKey, drop.basicData.name);
        GameHost.Frames(10);
        Assert.True(drop.transform.position.x < 4f);
        GameHost.Frames(240);
        Assert.Equal(EconomyScene.SoulBagValue, Gold);
    }

    [Fact]
    public void EachDeathWithoutADropRaisesTheChanceUntilOneDropsThenItStartsOver()
    {
        EconomyTests.StartWithPlayer();
        AnimationCurve overMisses = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f), new Keyframe(2f, 1f));
        RewardManager rewards = Rewards(EconomyExtras.RewardPossibility(2, 4, 0f, overMisses, new MagicAsset(EconomyScene.SoulKey)));
        BasicObjectSpawner spawner = EconomyExtras.RewardSpawner(new Vector3(4f, 0f, 0f), 4, false);
        List<int> drops = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            Spawned(spawner).ApplyDamage(RunFlowArena.EnemyLife);
            GameHost.Frames(2);
            drops.Add(Object.FindObjectsOfType<BasicPickableBehavior>().Length);
        }
        Assert.Equal(new[] { 0, 0, 1, 1 }, drops);
        Assert.Equal(1, rewards.lootChancesSave.Single(s => s.ID == 2).nbMissedLootOccurences);
    }

    [Fact]
    public void ACarriedItemGivenToThePlayerIsLostWhenAnEnemyHitsIt()
    {
        GameHost.Boot(StartTests.NewDataPath());
        TestRoom.Build();
        EconomyExtras.Carrier(Vector3.zero);
        GameHost.Frames(3);
        EconomyTests.SetGold(0);
        TemporaryItemData item = ScriptableObject.CreateInstance<TemporaryItemData>();
        item.winBehavior = TemporaryItemData.EWinBehavior.ELEVATOR_INTERACT;
        item.onObtainItem.Add(GoldGain(1));
        item.onLoseItem.Add(GoldGain(10));
        AddTemporaryItemGameAction give = ScriptableObject.CreateInstance<AddTemporaryItemGameAction>();
        give.target = AddTemporaryItemGameAction.ETarget.PLAYER;
        give.temporaryItem = item;
        give.Action(EconomyExtras.Vial(new Vector3(8f, 0f, 0f)));
        TemporaryItemHolder holder = PlayerSpawner.GetFirstPlayer().controller.GetComponent<TemporaryItemHolder>();
        Assert.Same(item, Assert.Single(holder.currentTemporaryItemsCarried));
        Assert.Equal(1, Gold);

        EnemyPrefab.Build(new Vector3(3f, 0f, 0f));
        GameHost.Frames(60 * 3);
        Assert.Empty(holder.currentTemporaryItemsCarried);
        Assert.Equal(11, Gold);
        Assert.False(holder.OnInteractElevator());
    }

    [Fact]
    public void LuckFromQuestsFinishedBetweenRunsBuysBonusMoneyForTheNextWorld()
    {
        GameHost.Boot(StartTests.NewDataPath());
        EventBasedQuestContractData quest = ScriptableObject.CreateInstance<EventBasedQuestContractData>();
        ContractsData.Set(quest, "limitNumber", 1);
        quest.EventsToListen.Add(new GameRunEventToListen { eventName = nameof(DA_StartRunGameRunEvent) });
        LuckManager luck = LootManager.singleton.LuckManager;
        luck.data.luckIncreaseEventDatas.Add(new LuckManagerData.LuckIncreaseEventData { questData = quest, luckIncreaseValue = 10 });
        GameRunManager.singleton.StartRun();
        GameRunManager.singleton.SendGameRunEvent(new DA_StartRunGameRunEvent(1, 0, false));
        Assert.Equal(0, luck.CurrentLuckValue);

        GameRunManager.singleton.StopRun();
        GameRunManager.singleton.SendGameRunEvent(new DA_StartRunGameRunEvent(1, 0, false));
        GameRunManager.singleton.SendGameRunEvent(new DA_StartRunGameRunEvent(1, 0, false));
        Assert.Equal(20, luck.CurrentLuckValue);

        MoneyManager money = LootManager.singleton.MoneyManager;
        money.data.chanceToHaveBonusMoney = AnimationCurve.Linear(0f, 0f, 10f, 1f);
        money.data.bonusMoneyPossibilities.Add(new MoneyManagerData.BonusMoney { luckPrice = 15, moneyBonusValue = 50 });
        PlayerData.instance.SetCurrentLevel(RunData.WorldName);
        money.data.moneyPerWorlds.Add(new MoneyManagerData.MoneyPerWorld { levelIndex = DALevelManager.singleton.GetCurrentLevelDepth() });
        money.OnNewWorldLoaded();
        Assert.Equal(5, luck.CurrentLuckValue);
        money.OnNewWorldLoaded();
        Assert.Equal(5, luck.CurrentLuckValue);
        PlayerData.instance.SetCurrentLevel("");
    }
}
