/*
 * Plays difficulty and money checks from the title. The first test checks difficulty one's effect
 * text, then a boss death whose gauges pay out with the level-one gold bonus. The second checks
 * that the world's planned money equals what the enemies of each floor are handed, using the
 * input, gold and floor helpers of the ShopPlay base.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Host;
using Magic.UI;
using UnityEngine;
using Xunit;

/// <summary>The difficulty's data and the floors' money plan, played from the title.</summary>
public class OddsAndDifficultyPlayTests : ShopPlay
{
    [Fact]
    public void DifficultyOneShowsItsEffectAndARunEndedThereScoresItsChallengeAndPaysTheGoldShownWithTheBonus()
    {
        LobbyTests.InLobby();
        // Level 1: gold gain +10%.
        Type("cheat LevelUp");
        LobbyTests.Walk(Lobby.DifficultyX);
        Type("Interact", "UIHorizontal", "wait 40");
        Assert.Equal("Enemies have 50% more life", Object.FindObjectOfType<DifficultyMenuUI>().difficultyEffects[0].text);
        Type("UICancel");
        LobbyTests.TakeElevator();
        // Gold before the boss fight, so only the death screen's payout is measured.
        int gold = Gold;
        // Killed by the boss; the death screen counts its row into the gauges, which hold its points, and can be left soon after.
        Type("cheat LoadWorldBoss", "wait 700", "Horizontal 40", "wait 60", "Validate", "wait 30", "Validate", "wait 60", "Horizontal 50", "wait 1020");
        DeathScreenUI screen = UIModuleManager.singleton.GetModule(DeathAndBoss.DeathScreenKey) as DeathScreenUI;
        // Waits, for at most 600 frames, for the total to count up to 500.
        for (int i = 0; i < 60 && screen.totalPointCounter.text != "500"; i++)
        {
            Type("wait 10");
        }
        // Counts frames in steps of ten until the continue button shows, which must happen within
        // 240 frames of the total.
        int frames = 0;
        for (; frames < 1200 && !screen.continueButton.activeSelf; frames += 10)
        {
            Type("wait 10");
        }
        Assert.InRange(frames, 0, 240);
        Assert.Equal("500", Assert.Single(screen.challengesFolder.GetComponentsInChildren<DeathScreenChallengeUI>()).pointCounter.text);
        // The gauges of 40 and 70 gold, each with its 10%.
        Assert.Equal("121", screen.totalRewardCounter.text);
        // 40 and 70 with 10% each give 44 + 77 = 121.
        Assert.Equal(121, Gold - gold);
    }

    /// <summary>
    /// Reads a private MoneyManager list by reflection. It sums money plus bonus over the entries,
    /// each of which is either a controller or a sub-level with money.
    /// </summary>
    private static int Money(string field) => ((IList)typeof(MoneyManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectOfType<MoneyManager>())).Cast<object>().Sum(m => m is MoneyManager.ControllerWithMoney c ? c.moneyAmount + c.bonusMoney : ((MoneyManager.SubLevelWithMoney)m).money + ((MoneyManager.SubLevelWithMoney)m).bonusMoney);

    [Fact]
    public void TheWorldsMoneyIsAllHandedToTheEnemiesOfTheFloorsOnTheWayToTheBoss()
    {
        StartRun();
        // The planned sum comes from the world's sub-levels. The handed sum starts with the first
        // floor's controllers and adds each next floor's controllers as the player reaches it.
        int planned = Money("subLevelWithMoneys");
        int handed = Money("allMoneyControllers");
        foreach (string floor in new[] { "Fight", "Forge", "Shop" })
        {
            ToFloor(floor);
            handed += Money("allMoneyControllers");
        }
        // The plan must lie between 10 and 30 and be handed out in full.
        Assert.InRange(planned, 10, 30);
        Assert.Equal(planned, handed);
    }
}
