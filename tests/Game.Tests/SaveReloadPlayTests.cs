/*
 * Each test plays until the game has saved, then Reboot boots again and loads the slot from the
 * title. Each then checks what came back: a fight floor's entry time and its enemies, a run's end
 * totals at difficulty one, bought contracts, the boss's later dialog, and the scene the player
 * stands in.
 */
using System.Linq;
using Host;
using Magic.UI;
using UnityEngine;
using Xunit;

/// <summary>What a save keeps through a reboot: a new boot on the same data folder, its slot loaded from the title.</summary>
public class SaveReloadPlayTests : ShopPlay
{
    private void Reboot()
    {
        Boot();
        // The inputs pass the title and load the slot; the last long wait lets the saved scene
        // load before any assert runs.
        Type("Jump", "UIValidate", "wait 30", "UIValidate", "wait 600");
    }

    [Fact]
    public void AFightFloorIsStampedWithItsEntryTimeAndLoadedAfterARebootHoldsItsEnemiesAndTheyFight()
    {
        StartRun();
        float beforeElevator = DA_GameRunManager.singleton.CurrentRunTimer;
        ToFloor("Fight");
        // The run's page stamps the floor with the run timer at its entry, not with the last save's.
        RunStatistics.ChunkInfo fight = DeathApPlayerData.Instance.GetDeathApPlayerData().statistics.chunksInfo.Last();
        Assert.Equal("Fight", fight.category);
        Assert.True(beforeElevator > 0f);
        // The stamp must lie between the timer before the elevator and the timer after arrival.
        Assert.InRange(fight.time, beforeElevator, DA_GameRunManager.singleton.CurrentRunTimer);
        Reboot();
        Type("-Horizontal 55", "wait 90");
        // Living enemies are told apart by the controller type beside their health manager; the
        // player's life below max shows that they attacked.
        Assert.Equal(3, Object.FindObjectsOfType<ClassicHealthManager>().Count(h => !h.IsDead && h.GetComponent<MagicCustomController>()?.controllerType == "Enemy"));
        Assert.True(Player.healthManager.CurrentLife < Player.healthManager.CurrentMaxLife);
    }

    [Fact]
    public void ARunAtDifficultyOneReloadedAfterARebootEndsWithItsChallengesPointsGoldAndXp()
    {
        StartRun();
        Type("cheat LoadWorld Lobby", "wait 360");
        LobbyTests.Walk(Lobby.DifficultyX);
        // One push right in the difficulty menu, then cancel, stores difficulty 1.
        Type("Interact", "UIHorizontal", "wait 40", "UICancel");
        LobbyTests.TakeElevator();
        Type("cheat GoToLevelShop", "wait 600");
        Reboot();
        // Killed by the shop's enemy; the count skipped.
        Type("-Horizontal 190");
        // Waits in chunks of 60, up to 60 times, until the enemy has killed the player.
        for (int i = 0; i < 60 && !Player.healthManager.IsDead; i++)
        {
            Type("wait 60");
        }
        DeathScreenUI screen = UIModuleManager.singleton.GetModule(DeathAndBoss.DeathScreenKey) as DeathScreenUI;
        Type("wait 120", "Cancel");
        // The totals are compared as the text the screen shows.
        Assert.Equal("500", screen.totalPointCounter.text);
        Assert.Equal("110", screen.totalRewardCounter.text);
        Type("Validate", "wait 300", "Validate", "wait 180");
        Assert.Equal(2, PermanentUpgradesManager.singleton.currentLevel);
    }

    [Fact]
    public void BoughtContractsKeepTheirLifeAndSpellAfterAReboot()
    {
        StartRun();
        Type("cheat LoadWorld Lobby", "wait 360");
        // Twice the contract price divided by the value of one soul bag is the number of bags
        // given.
        Money(2 * ContractsData.ContractPrice / EconomyScene.SoulBagValue);
        LobbyTests.Walk(Lobby.ContractorX);
        // The scythe's contract, then the misc one; closing the options of the pause menu saves.
        Type("Interact", "Interact", "UINext", "wait 2", "Interact", "UICancel", "wait 30", "Pause", "wait 2", "-UIVertical", "UIValidate", "wait 2", "UICancel", "wait 2", "UICancel");
        Reboot();
        // A max life of 120 after the reboot shows that the contract's life bonus was kept.
        Assert.Equal(120f, Player.healthManager.CurrentMaxLife);
        LobbyTests.Walk(Lobby.ShowRoomX);
        Type("Interact", "UINext");
        // The second tab's counter must read 2/3.
        Assert.Equal("2/3", Object.FindObjectOfType<WeaponShowRoomUI>().tabs[1].counterText.text);
    }

    [Fact]
    public void AfterARebootTheBossOpensALaterFightWithItsSecondDialog()
    {
        StartRun();
        // The first boss visit plays its dialog through both Validate inputs, then returns to the
        // lobby before the reboot.
        Type("cheat LoadWorldBoss", "wait 700", "Horizontal 40", "wait 60", "Validate", "wait 30", "Validate", "wait 60", "cheat LoadWorld Lobby", "wait 360");
        Reboot();
        LobbyTests.TakeElevator();
        Type("cheat LoadWorldBoss", "wait 700", "Horizontal 40", "wait 60");
        Assert.Equal("Boss/Again1", DialogManagerUI.singleton.CurrentLine.line);
    }

    [Fact]
    public void AfterTheLobbysSpawnCinematicThePlayerStandsInTheToolScene()
    {
        StartRun();
        Type("cheat LoadWorld Lobby", "wait 360");
        Reboot();
        Assert.Equal(FirstScene.ToolScene, Player.gameObject.scene.name);
    }
}
