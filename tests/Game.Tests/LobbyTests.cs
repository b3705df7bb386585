/*
 * Lobby tests, plus helpers that other test classes share. InLobby boots a save into the lobby,
 * Walk steers the player to an x position, and TakeElevator signs the first kiosk contract and
 * rides to the run. The tests cover permanent upgrade levels, menus that hold the player still,
 * and a slot saved in the rest room loading back there.
 */
using System.Linq;
using Host;
using Magic.UI;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    /// <summary>Title screen, Play, the first slot, then the lobby through the cheat console.</summary>
    internal static void InLobby(string dataPath = null)
    {
        SplashScreen.justLaunch = false;
        // A null path gets a fresh data folder, so a caller starts from an empty save unless it
        // passes a folder to reuse.
        GameHost.Boot(dataPath ?? StartTests.NewDataPath());
        foreach (string line in new[] { "Jump", "UIValidate", "wait 120", "UIValidate", "wait 960", "cheat LoadWorld Lobby", "wait 360" })
        {
            GameHost.Input(line);
        }
    }

    /// <summary>Walks the player to x with typed moves, ten frames a typed line.</summary>
    internal static void Walk(float x)
    {
        Transform player = PlayerSpawner.GetFirstPlayer().transform;
        // Each step types a 10-frame move toward x, and the loop stops within half a unit of x or
        // after 100 steps. For example, from 0 toward 8 it types Horizontal 10 until x passes 7.5.
        // The closing wait lets the last move settle.
        for (int i = 0; i < 100 && Mathf.Abs(player.position.x - x) > 0.5f; i++)
        {
            GameHost.Input((player.position.x < x ? "" : "-") + "Horizontal 10");
        }
        GameHost.Input("wait 10");
    }

    /// <summary>At the elevator's kiosk: the first contract offered, Pause to validate, and the elevator takes the player to the run's first room.</summary>
    internal static void TakeElevator()
    {
        // The walk stops four units short of Lobby.ElevatorX, the spot the kiosk is used from.
        Walk(Lobby.ElevatorX - 4f);
        foreach (string line in new[] { "Interact", "UIValidate", "wait 30", "Pause", "wait 720" })
        {
            GameHost.Input(line);
        }
    }

    [Fact]
    public void ALevelGainedShowsItsUpgradeUnlockedAndTheNextLockedThenTheElevatorsKioskStartsARunWithTheUpgradeApplied()
    {
        InLobby();
        PermanentUpgradesManager upgrades = PermanentUpgradesManager.singleton;
        GameHost.Input("cheat LevelUp");
        Walk(Lobby.PermaUpgradesX);
        GameHost.Input("Interact");
        PermaUpgradesUI menu = Object.FindObjectOfType<PermaUpgradesUI>();
        Assert.Equal("Level 1", menu.lvlText.text);
        // Inactive slots are included (true), so all three slots are read in order, and only the
        // first is unlocked at level 1.
        Assert.Equal(new[] { true, false, false }, menu.contentTransform.GetComponentsInChildren<PermanentUpgradeUISlot>(true).Select(s => s.IsUnlock));
        GameHost.Input("UICancel");
        // The gold bonus is still zero in the lobby and reads 10 only after the elevator starts
        // the run.
        Assert.Equal(0f, upgrades.BonusGoldPercentage);

        Walk(Lobby.ElevatorX - 4f);
        GameHost.Input("Interact");
        BeforeElevatorUI kiosk = Object.FindObjectOfType<BeforeElevatorUI>();
        Assert.True(kiosk.IsDisplay);
        // Not one contract picked yet: Pause does not validate.
        GameHost.Input("Pause");
        Assert.True(kiosk.IsDisplay);
        GameHost.Input("UICancel");
        TakeElevator();

        Assert.Equal(10f, upgrades.BonusGoldPercentage);
        Assert.Equal(RunData.WorldName, DeathApPlayerData.Instance.GetCurrentLevel(0));
        Assert.Equal(RunData.StartRoom, Object.FindObjectOfType<Magic.RoomEditor.RoomData>().gameObject.scene.name);
        // The lobby's player went with the lobby: the one of the run's room stands on its floor.
        Assert.Equal(0f, Assert.Single(PlayerSpawner.SpawnedPlayers).transform.position.y, 1);
        // Only the one contract signed at the kiosk is kept.
        Assert.Single(BeforeElevatorManager.singleton.CurrentContracts);
    }

    [Fact]
    public void ThePermanentUpgradesTheEncyclopediaAndTheShowroomHoldThePlayerWhileOpenAndLevelTwosRowTellsEachUpgrade()
    {
        InLobby();
        Transform player = PlayerSpawner.GetFirstPlayer().transform;
        foreach (float x in new[] { Lobby.PermaUpgradesX, Lobby.EncyclopediaX, Lobby.ShowRoomX })
        {
            Walk(x);
            GameHost.Input("Interact");
            // While the menu is open, holding right and pressing Skill must leave x unchanged.
            // After UICancel and 30 frames, walking right moves the player again.
            float at = player.position.x;
            GameHost.Input("Horizontal 30");
            GameHost.Input("Skill");
            Assert.Equal(at, player.position.x, 1);
            if (x == Lobby.PermaUpgradesX)
            {
                PermanentUpgradeUISlot levelTwo = Object.FindObjectOfType<PermaUpgradesUI>().contentTransform.GetComponentsInChildren<PermanentUpgradeUISlot>().Single(s => s.Level == 2);
                // The level-two slot's description, split on blank lines, has four nonempty
                // paragraphs.
                Assert.Equal(4, levelTwo.desc.text.Split("\n\n").Count(line => line.Trim().Length > 0));
            }
            GameHost.Input("UICancel");
            GameHost.Input("wait 30");
            GameHost.Input("Horizontal 10");
            Assert.True(player.position.x > at + 0.5f);
        }
    }

    [Fact]
    public void ASlotSavedInTheRestRoomLoadsBackThereAndItsElevatorLeadsToTheNextWorld()
    {
        string dataPath = StartTests.NewDataPath();
        SplashScreen.justLaunch = false;
        GameHost.Boot(dataPath);
        foreach (string line in new[] { "Jump", "UIValidate", "wait 120", "UIValidate", "wait 960", "cheat LoadWorld Restroom", "wait 400" })
        {
            GameHost.Input(line);
        }
        // A second boot on the same data path reloads the save written in the rest room, and the
        // same inputs pick that slot.
        SplashScreen.justLaunch = false;
        GameHost.Boot(dataPath);
        foreach (string line in new[] { "Jump", "UIValidate", "wait 120", "UIValidate", "wait 400" })
        {
            GameHost.Input(line);
        }
        Assert.Equal("Room_RestRoom", Object.FindObjectOfType<Magic.RoomEditor.RoomData>().gameObject.scene.name);

        // The rest room's elevator opens the world selection, and validating it loads the next
        // world's start room.
        Walk(RestRoom.ElevatorX);
        GameHost.Input("Interact");
        GameHost.Input("wait 120");
        Assert.True(Object.FindObjectOfType<ElevatorWorldSelectionUI>().IsDisplay);
        GameHost.Input("UIValidate");
        GameHost.Input("wait 600");
        Assert.Equal(RunData.WorldName, DeathApPlayerData.Instance.GetCurrentLevel(0));
        Assert.Equal(RunData.StartRoom, Object.FindObjectOfType<Magic.RoomEditor.RoomData>().gameObject.scene.name);
    }
}
