/*
 * Played tests of the economy, shop, curses, scythe choice, race, lobby upgrades, stats panel,
 * renovation, contract tabs and weapon odds. Each class builds on ShopPlay or RunPlay and drives
 * the game through Type with input and wait lines. The base helpers used here put the player in a
 * run, a shop room or the lobby, or give money. The checks then read components found in the
 * scene, module UIs from UIModuleManager and, in one case, private fields of MoneyManager through
 * reflection. Several tests reload the lobby or reboot to check that progress is saved.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Host;
using Magic.UI;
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
        // The manager's plan for the world puts money on some floors: on this one, its enemy has it.
        MoneyManager money = Object.FindObjectOfType<MoneyManager>();
        // Reflection reads the private subLevelWithMoneys and allMoneyControllers fields. If
        // either is renamed, GetField returns null and the GetValue call throws.
        IList planned = (IList)typeof(MoneyManager).GetField("subLevelWithMoneys", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(money);
        IList given = (IList)typeof(MoneyManager).GetField("allMoneyControllers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(money);
        // True when the plan has an entry for the current sub-level whose money plus bonus is
        // above zero. In that case some controller must have been given money, and none otherwise.
        bool here = planned.Cast<MoneyManager.SubLevelWithMoney>().Any(f => f.subLevelIndex == DALevelManager.singleton.CurrentSubLevel && f.money + f.bonusMoney > 0);
        Assert.Equal(here, given.Count > 0);
        // Everything the controllers hold, base plus bonus, is expected to drop.
        int dropped = given.Cast<MoneyManager.ControllerWithMoney>().Sum(c => c.moneyAmount + c.bonusMoney);
        // The enemy is the first object spawned by the one spawner of EconomyRoom.EnemyCategory.
        ClassicHealthManager life = Object.FindObjectsOfType<BasicObjectSpawner>().Single(s => s.category == EconomyRoom.EnemyCategory).SpawnedObj[0].GetComponent<ClassicHealthManager>();
        Type("-Horizontal 140", "wait 200");
        // Struck when in reach, else walked to.
        for (int i = 0; i < 30 && !life.IsDead; i++)
        {
            float toEnemy = life.transform.position.x - Player.transform.position.x;
            // Beyond 1.5 units the player takes a short step toward the enemy, leftward when
            // toEnemy is negative; otherwise it attacks. For example, toEnemy = -3 sends
            // "-Horizontal 5" and toEnemy = 1 sends "Attack".
            Type(Mathf.Abs(toEnemy) > 1.5f ? (toEnemy < 0f ? "-" : "") + "Horizontal 5" : "Attack", "wait 20");
        }
        Type("Horizontal 60", "wait 240");
        // The expected gold is one soul bag's value plus the whole dropped sum.
        Assert.Equal(EconomyScene.SoulBagValue + dropped, Gold);
    }

    [Fact]
    public void StrikingTheVialGivesAChargeAndTheSoulCounterShowsItsDigitsChangedByPlay()
    {
        ShopRoom();
        // Started under its max, the counter got a hundred at the run's start and grows.
        Assert.InRange(SoulCounterManager.singleton.save.soulCounterValue, 640, 99999);
        // The digit objects are sorted by name so they read in order. The first five together read
        // 00000, and every digit is a single character.
        string[] digits = Object.FindObjectsOfType<SoulCounterNumberUI>().OrderBy(d => d.name).Select(d => d.counterNumber.text).ToArray();
        Assert.Equal("00000", string.Concat(digits.Take(5)));
        Assert.All(digits, d => Assert.Single(d));

        // Walking left and striking the vial must leave exactly one anima charge.
        Type("-Horizontal 150", "Attack", "wait 120");
        Assert.Equal(1, Player.GetComponent<AnimaManager>().AnimaCount);
    }

    [Fact]
    public void TheDeathScreensGoldIsThereInTheLobbyWhereADialogReadBringsLuck()
    {
        ShopRoom();
        // The spell lying in the shop, a rare one, is held at the death.
        Type("-Horizontal 45", "Interact", "wait 30", "-Horizontal 140");
        // Up to 40 waits of 60, stopping at the player's death.
        for (int i = 0; i < 40 && !Player.GetComponent<ClassicHealthManager>().IsDead; i++)
        {
            Type("wait 60");
        }
        Type("wait 120", "Cancel");
        DeathScreenUI screen = UIModuleManager.singleton.GetModule(DeathAndBoss.DeathScreenKey) as DeathScreenUI;
        // At least one weapon on the stats panel has its marker active at the index of the Rare
        // rarity value.
        Assert.Contains(screen.statsPanel.weapons, w => w.rarity[(int)CursesList.CurseDescriptor.CurseRarity.Rare].activeSelf);
        Assert.Equal("250", screen.totalPointCounter.text);
        Type("Validate", "wait 300", "Validate", "wait 180");
        // The scene holding the RoomData object proves the player is in the lobby.
        Assert.Equal("Room_Lobby", Object.FindObjectOfType<Magic.RoomEditor.RoomData>().gameObject.scene.name);
        Assert.Equal(40, Gold);

        LootManager loot = Object.FindObjectOfType<LootManager>();
        // Luck starts at 0, and reading the keeper's dialog raises it to 10.
        Assert.Equal(0, loot.LuckManager.CurrentLuckValue);
        LobbyTests.Walk(Lobby.KeeperX);
        Type("Interact", "wait 60", "Validate", "wait 60", "Validate", "wait 10");
        Assert.Equal(10, loot.LuckManager.CurrentLuckValue);
    }
}

/// <summary>The shop's promotion and upgrade stand, and an arena's reward.</summary>
public class ShopPlayTests : ShopPlay
{
    [Fact]
    public void FromLevelTwoTheShopDiscountsAnItemAndItsUpgradeStandTellsItsLastLevel()
    {
        Boot();
        // Plays through the first screens and a first run, reloads the lobby and levels up twice,
        // then takes the elevator to the shop.
        Type("Jump", "UIValidate", "wait 120", "UIValidate", "wait 960", "cheat LoadWorld Lobby", "wait 360", "cheat LevelUp", "cheat LevelUp");
        LobbyTests.TakeElevator();
        Type("cheat GoToLevelShop", "wait 600");
        // Exactly one shop item is discounted, and its UI shows the discount visual.
        DAShopItemTrigger discounted = Assert.Single(Object.FindObjectsOfType<DAShopItemTrigger>(), s => ((DABuyableItem)s.AssociatedBuyableItem).isDiscount);
        Assert.True(((DAInGameShopItemUI)discounted.uiInfo).discountVisual.activeSelf);

        DAShopUpgrade upgrade = Object.FindObjectOfType<DAShopUpgrade>();
        Money(10);
        ShopMenu();
        // Buys the upgrade from the shop menu; the stand then hides its buy section and describes
        // its last level.
        Type("-UIHorizontal", "UIValidate", "wait 240");
        Assert.False(upgrade.uiInfo.buySection.activeSelf);
        Assert.Equal("The shop is at its best", upgrade.uiInfo.descriptionText.text);

        // The screen fades back on the shop, a slot more shown; the player walks, and buys in the new slot.
        Assert.Equal(1, DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel);
        Assert.Equal(0f, Magic.UI.FadeTransitionManager.singleton.fadeGroup.alpha);
        Assert.False(upgrade.shop.UpgradeInProgress);
        // Index 4 is the fifth slot, which the upgrade made active.
        DAShopItemTrigger fifth = upgrade.shop.shopSlotsObjects[4] as DAShopItemTrigger;
        Assert.True(fifth.gameObject.activeSelf);
        float x = Player.transform.position.x;
        Type("UICancel", "-Horizontal 20", "wait 30");
        // Moving left by more than one unit shows the player has control again after the menu
        // closes.
        Assert.True(Player.transform.position.x < x - 1f);
        Money(6);
        Type("Horizontal 20", "wait 30", "Interact", "wait 10", "-UIHorizontal", "wait 10", "UIValidate", "wait 30");
        Assert.True(fifth.IsBuyed);
    }
}

public class CursePlayTests : ShopPlay
{
    [Fact]
    public void CursesOfferedInTheShopTellTheirKeywordTheGiverOpensAgainAfterACancelNoPenaltyIsEmptyEachOpenNodeHasACardAndFoundCursesStayFound()
    {
        ShopRoom();
        CurseCardSelectionUI cards = (CurseCardSelectionUI)Magic.UI.UIModuleManager.singleton.GetModule("CurseCards");
        // The curse offered beside the arrival, taken, opens the cards; one is chosen.
        Type("Interact", "wait 90");
        Assert.True(cards.IsDisplay);
        // The first keyword panel of the second card is the one checked.
        KeywordCurseInfoPanelUI keyword = cards.allCards[1].keywordPanelList[0];
        Assert.True(keyword.gameObject.activeSelf);
        Assert.StartsWith("25 life", keyword.descriptionText.text);
        // The chosen card's curse index is kept so it can be checked again after the reboot.
        string found = cards.allCards[1].AssociatedNode.Descriptor.CurseDescriptorIndex;
        Type("UIValidate", "wait 90");
        Assert.True(UnlockedItemManager.singleton.IsCurseUnlocked(found));

        // The giver, cancelled, then walked away from and back to: it opens again.
        Type("-Horizontal 70", "Interact", "wait 90", "UICancel", "wait 60");
        Assert.False(cards.IsDisplay);
        Type("Horizontal 30", "wait 30", "-Horizontal 30", "wait 30", "Interact", "wait 90");
        Assert.True(cards.IsDisplay);
        Type("UIValidate", "wait 90");

        // Curses drawn, each where the tree opens most, until two penalties and more than six
        // curses are offered: every penalty card has a curse of the node's rank, as each rank has
        // enough for two offers (each offer takes one of each), and every open node has its card.
        int penalties = 0;
        int offered = 0;
        // At most 20 rounds, stopping once at least two penalties and an offer of seven or more
        // cards have been seen.
        for (int i = 0; i < 20 && (penalties < 2 || offered <= 6); i++)
        {
            // A curse is drawn only while no penalty choice is pending.
            if (cards.State != CurseCardSelectionUI.ECardSelectionState.SelectDanger)
            {
                Type("cheat ObtainCurse", "wait 90");
                CurseCardUI[] shown = cards.allCards.Where(c => c.gameObject.activeSelf).ToArray();
                // The number of active cards must equal what CursesManager counts as unlockable.
                Assert.Equal(CursesManager.singleton.GetUnlockableCurses().Count, shown.Length);
                offered = Mathf.Max(offered, shown.Length);
                // Moves are counted from the middle card at (n - 1) / 2, for example 2 for five
                // cards and 3 for seven.
                int mid = (shown.Length - 1) / 2;
                // Preference order: a node with more than one child, then a main-branch node with
                // a child, then any node with a child. If none exists, best is -1 and no move is
                // made.
                int best = System.Array.FindIndex(shown, c => c.AssociatedNode.childs.Count > 1);
                best = best >= 0 ? best : System.Array.FindIndex(shown, c => c.AssociatedNode.inMainBranch && c.AssociatedNode.childs.Count > 0);
                best = best >= 0 ? best : System.Array.FindIndex(shown, c => c.AssociatedNode.childs.Count > 0);
                // Steps one card at a time toward best. With mid 2, best 4 sends two UIHorizontal
                // lines and best 0 sends two -UIHorizontal lines.
                for (int move = mid; move != best && best >= 0; move += best > mid ? 1 : -1)
                {
                    Type((best > mid ? "" : "-") + "UIHorizontal", "wait 10");
                }
                Type("UIValidate", "wait 90");
            }
            if (cards.State == CurseCardSelectionUI.ECardSelectionState.SelectDanger)
            {
                penalties++;
                // All active penalty cards share a single danger level.
                Assert.Single(cards.allDangerCards.Where(c => c.gameObject.activeSelf).Select(c => c.AssociatedNode.DangerDescriptor.level).Distinct());
                Type("UIValidate", "wait 90");
            }
        }
        Assert.True(penalties > 1);
        Assert.True(offered > 6);

        // Saved in the lobby, the curse is still found after a reboot.
        Type("cheat LoadWorld Lobby", "wait 360");
        Boot();
        Type("Jump", "UIValidate", "wait 120", "UIValidate", "wait 360");
        Assert.True(UnlockedItemManager.singleton.IsCurseUnlocked(found));
    }
}

public class ScytheChoicePlayTests : RunPlay
{
    [Fact]
    public void TheScytheChoiceClosesEquipsTheChosenScytheAndGivesBackTime()
    {
        Boot();
        // Three IncreaseRunTried cheats followed by a lobby reload put the scythe choice in reach.
        Type("Jump", "UIValidate", "wait 120", "UIValidate", "wait 960", "cheat LoadWorld Lobby", "wait 360", "cheat IncreaseRunTried", "cheat IncreaseRunTried", "cheat IncreaseRunTried", "cheat LoadWorld Lobby", "wait 360");
        // Walking 1.5 past ScytheX opens the choice.
        LobbyTests.Walk(Lobby.ScytheX + 1.5f);
        ScytheSelectionModuleUI choice = WeaponsScreens.ScytheSelection;
        Assert.True(choice.IsDisplay);
        Type("wait 40", "UIHorizontal", "wait 10");
        // The second weapon, selected by one UIHorizontal, must end up equipped and first in the
        // scythe tree.
        Flag offered = choice.weaponsUI[1].AssociatedFlag;
        Type("UIValidate", "wait 60");
        Assert.False(choice.IsDisplay);
        // Once the choice closes, time runs at scale 1 again.
        Assert.Equal(1f, Time.timeScale);
        Assert.Same(offered, Player.GetComponent<PlayerMeleeFightComponent>().CurrentNormalWeaponFlag);
        Assert.Same(offered, ForgeSettings.Instance.ScytheTransformTree[0].scytheFlag);
        float x = Player.transform.position.x;
        Type("Horizontal 20");
        Assert.True(Player.transform.position.x > x + 1f);
    }
}

public class RacePlayTests : RunPlay
{
    [Fact]
    public void TheRestRoomRaceShowsItsTimerWhileItRuns()
    {
        StartRun();
        Type("cheat LoadWorld Restroom", "wait 600", "-Horizontal 110", "-Horizontal 20");
        TimerUI timer = Object.FindObjectOfType<ChallengeGPEUI>().timerUI;
        Assert.Equal(ChallengeGPE.EState.RUNNING, Object.FindObjectOfType<ChallengeGPE>().CurrentState);
        Assert.True(timer.gameObject.activeSelf);
        // The seconds field starts at zero, and the millisecond field holds two characters.
        Assert.Equal("  00:00", timer.timerText.text);
        Assert.Equal(2, timer.milliTimerText.text.Length);
    }
}

public class LobbyPlayTests : ShopPlay
{
    [Fact]
    public void TheUpgradeRowsShowAndAHigherDifficultyGivesTheEnemiesMoreLife()
    {
        LobbyTests.InLobby();
        LobbyTests.Walk(Lobby.PermaUpgradesX);
        Type("Interact");
        PermaUpgradesUI upgrades = Object.FindObjectOfType<PermaUpgradesUI>();
        // Only slots active in the hierarchy are counted.
        Assert.Equal(3, upgrades.contentTransform.GetComponentsInChildren<PermanentUpgradeUISlot>().Count(s => s.gameObject.activeInHierarchy));
        Type("UICancel");

        LobbyTests.Walk(Lobby.DifficultyX);
        // Two steps along the difficulty selector before closing it.
        Type("Interact", "UIHorizontal", "wait 40", "UIHorizontal", "wait 40", "UICancel");
        LobbyTests.TakeElevator();
        Type("cheat GoToLevelShop", "wait 600");
        ClassicHealthManager enemy = Object.FindObjectsOfType<BasicObjectSpawner>().Single(s => s.category == EconomyRoom.EnemyCategory).SpawnedObj[0].GetComponent<ClassicHealthManager>();
        // At the raised difficulty, the shop's enemy has 60 max life.
        Assert.Equal(60f, enemy.CurrentMaxLife);
    }
}

public class StatsPanelPlayTests : RunPlay
{
    [Fact]
    public void ThePauseMenusStatsPanelShowsThePlayersStats()
    {
        StartRun();
        Type("Pause", "wait 30", "UIYmenu", "wait 10");
        GameMenu menu = Object.FindObjectOfType<GameMenu>();
        Assert.True(menu.statsDetailsPanel.IsDisplay);
        // The three stat rows are read in order.
        Assert.Equal(new[] { "0", "20 /s", "25 life" }, menu.statsDetailsPanel.statsElements.Select(r => r.simpleValueText.text));
    }
}

public class RenovationPlayTests : ShopPlay
{
    [Fact]
    public void TheChosenRenovationStandsInTheLobby()
    {
        LobbyTests.InLobby();
        Transform spot = Object.FindObjectOfType<RenovatorObjectSlot>().visualFolder;
        // Only active descendants other than the folder itself are counted. "(Clone)" is stripped
        // from the instance name so it can be compared with the asset's name.
        Assert.Equal(ContractsData.DefaultRenovation.name, Assert.Single(spot.GetComponentsInChildren<Transform>().Where(t => t != spot && t.gameObject.activeInHierarchy)).name.Replace("(Clone)", ""));

        LobbyTests.Walk(Lobby.RenovatorX);
        Money(ContractsData.RenovationPrice / EconomyScene.SoulBagValue);
        Type("Interact", "-Vertical", "Validate", "wait 5", "Validate", "Pause", "wait 10");
        Assert.Equal(ContractsData.BoughtRenovation.name, Assert.Single(spot.GetComponentsInChildren<Transform>().Where(t => t != spot && t.gameObject.activeInHierarchy)).name.Replace("(Clone)", ""));
    }
}

public class ContractTabsPlayTests : ShopPlay
{
    [Fact]
    public void AContractOfEachTabIsBoughtAndItsRewardActsInTheNextRun()
    {
        LobbyTests.InLobby();
        // The food's is teased until its timer quest, ten minutes of a run, puts it on sale.
        Contract food = ContractorManager.singleton.Contracts.Single(k => k.Data == ContractsData.Food);
        Assert.Equal(Contract.EContractState.TEASED, food.ContractState);
        Type("cheat IncreaseRunTime 600");
        Assert.True(food.IsUnlocked);
        LobbyTests.Walk(Lobby.ContractorX);
        // Enough bags for three contracts at the contract price, so nothing is left after buying
        // them.
        Money(3 * ContractsData.ContractPrice / EconomyScene.SoulBagValue);
        // The menu opens on the weapons' tab; the food's is left of it, the misc one's right.
        Type("Interact", "Interact", "UIPrevious", "wait 2", "Interact", "UINext", "wait 2", "UINext", "wait 2", "Interact", "UICancel");
        Assert.All(new[] { ContractsData.Food, ContractsData.Weapon, ContractsData.Misc }, c => Assert.True(ContractorManager.singleton.Contracts.Single(k => k.Data == c).IsBuyed));
        Assert.Equal(0, Gold);
        // The misc contract's life shows on the bar at once.
        Assert.Equal("100/120", Object.FindObjectOfType<DeathApprenticeLifeBarUI>().textToFillTMP.text);

        LobbyTests.TakeElevator();
        Type("Pause", "wait 30", "UIYmenu", "wait 10");
        GameMenu menu = Object.FindObjectOfType<GameMenu>();
        Assert.EndsWith("/120", menu.lifeText.text);
        // Compared with the stats panel test's 20 /s and 25 life, the rewards raise both stats.
        Assert.Equal(new[] { "0", "30 /s", "30 life" }, menu.statsDetailsPanel.statsElements.Select(r => r.simpleValueText.text));
    }
}

public class WeaponOddsPlayTests : ShopPlay
{
    [Fact]
    public void ASpellBoughtInTheShopWeighsMoreInTheWeaponRewardsDraw()
    {
        ShopRoom();
        // The weapon giver's prefab is loaded by key and its current loot list is read. The same
        // list is checked after the fight.
        RandomList rewards = ((GameObject)Magic.Packages.MagicLoading.Runtime.Loading.ResourceLoader.Load(new Magic.Packages.MagicLoading.Runtime.Loading.MagicAsset(EconomyMore.WeaponGiverKey))).GetComponent<RandomFlagBehaviour>().lootData.CurrentData;
        Money(8);
        ShopMenu();
        Type("UIHorizontal", "wait 10", "UIHorizontal", "wait 10", "UIValidate", "wait 10", "UICancel");
        // The bought spell fills the first additional weapon slot.
        Assert.Same(ProgressionData.Spells[0], Player.GetComponent<PlayerMeleeFightComponent>().CurrentAdditionalWeapon1.weaponFlag);
        // The boss beaten, its reward broken draws the weapon it drops with the odds of the moment.
        Type("cheat LoadWorldBoss", "wait 700", "Horizontal 40", "wait 60", "Validate", "wait 30", "Validate", "wait 60", "Horizontal 50");
        for (int i = 0; i < 18; i++)
        {
            // On i = 9 the round adds waits and a Validate; the other rounds send empty lines in
            // their place.
            Type("Attack", "wait 20", i == 9 ? "wait 120" : "", i == 9 ? "Validate" : "", i == 9 ? "wait 120" : "");
        }
        // After the draw, the first asset's weight is 6 and the other two stay at 1.
        Assert.Equal(new[] { 6f, 1f, 1f }, rewards.allAssets.allAssets.Select(a => a.CurrentWeight));
    }
}
