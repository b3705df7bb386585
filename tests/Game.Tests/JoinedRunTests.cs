/*
 * Tests the path from lobby to run. Each test enters the lobby through LobbyTests, signs kiosk
 * contracts or gains levels, and then follows the player into the run. There it checks gold, the
 * first spell slot, max life and the loaded room against the Lobby, LobbyElevator, RunData and
 * ProgressionData values.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Classes that the lobby's scene and the run's data hold, seen acting in play.</summary>
public class JoinedRunTests
{
    [Fact]
    public void TheKiosksContractsGiveGoldThenASpellWhoseSignFliesToItsSlotAndMoreLifeForTheRun()
    {
        LobbyTests.InLobby();
        LobbyTests.Walk(Lobby.ElevatorX - 4f);
        ClassicHealthManager life = PlayerSpawner.GetFirstPlayer().GetComponent<ClassicHealthManager>();
        float maxLife = life.CurrentMaxLife;
        // Takes the first contract, steps right and takes the second, then Pause validates the
        // kiosk.
        foreach (string line in new[] { "Interact", "UIValidate", "wait 30", "UIHorizontal", "UIValidate", "wait 30", "Pause" })
        {
            GameHost.Input(line);
        }
        bool flew = false;
        // Polls every 5 frames, for at most 300 frames, until max life changes. Any MovingObjectUI
        // seen along the way counts as the spell's sign flying to its slot.
        for (int i = 0; i < 60 && life.CurrentMaxLife == maxLife; i++)
        {
            GameHost.Input("wait 5");
            flew |= Object.FindObjectOfType<MovingObjectUI>() != null;
        }
        Assert.True(flew);
        Assert.Equal(LobbyElevator.GoldEffect, EconomyTests.Gold);
        Assert.Same(ProgressionData.Spells[1], PlayerSpawner.GetFirstPlayer().GetComponent<PlayerMeleeFightComponent>().CurrentAdditional1WeaponFlag);
        Assert.True(Object.FindObjectOfType<WeaponVisualBehavior>().finalVFXHolder.holder.activeSelf);

        // After the elevator ride, the spell and the extra life must both survive into the run's
        // start room.
        GameHost.Input("wait 720");
        Assert.Equal(RunData.StartRoom, Object.FindObjectOfType<Magic.RoomEditor.RoomData>().gameObject.scene.name);
        Assert.Same(ProgressionData.Spells[1], PlayerSpawner.GetFirstPlayer().GetComponent<PlayerMeleeFightComponent>().CurrentAdditional1WeaponFlag);
        Assert.Equal(maxLife + LobbyElevator.LifeEffect, PlayerSpawner.GetFirstPlayer().GetComponent<ClassicHealthManager>().CurrentMaxLife);
    }

    [Fact]
    public void ThePermanentUpgradesSecondLevelGivesABagAtTheRunsStartAndTheLobbysBossElevatorToTheBoss()
    {
        LobbyTests.InLobby();
        // No boss elevator exists before levelling, so its presence later is owed to the second
        // level.
        Assert.DoesNotContain(Object.FindObjectsOfType<LevelTransitionBehaviour>(), e => e.transitionType == LevelTransitionBehaviour.TransitionType.Boss);
        foreach (string line in new[] { "cheat LevelUp", "cheat LevelUp" })
        {
            GameHost.Input(line);
        }
        LobbyTests.TakeElevator();
        // The run starts with the contract's gold plus the soul bag that the second level grants.
        Assert.Equal(LobbyElevator.GoldEffect + EconomyScene.SoulBagValue, EconomyTests.Gold);

        foreach (string line in new[] { "cheat LoadWorld Lobby", "wait 360" })
        {
            GameHost.Input(line);
        }
        LobbyTests.Walk(Lobby.BossElevatorX);
        GameHost.Input("Interact");
        GameHost.Input("wait 60");
        BossElevatorSelectionUI menu = Object.FindObjectOfType<BossElevatorSelectionUI>();
        Assert.True(menu.IsDisplay);
        // Exactly one card is active, and its title term is Boss.
        Assert.Equal("Boss", Assert.Single(menu.availableCards, c => c.gameObject.activeSelf).title.Term);
        GameHost.Input("UIValidate");
        GameHost.Input("wait 700");
        Assert.Equal(DeathAndBoss.BossRoom, Object.FindObjectOfType<Magic.RoomEditor.RoomData>().gameObject.scene.name);
    }
}
