using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Easy mode and the difficulties chosen at the lobby's difficulty NPC.</summary>
public class EasyModeTests : RunPlay
{
    private static float ShopEnemyMaxLife => Object.FindObjectsOfType<BasicObjectSpawner>().Single(s => s.category == EconomyRoom.EnemyCategory).SpawnedObj[0].GetComponent<ClassicHealthManager>().CurrentMaxLife;

    /// <summary>A new boot on the same data folder, its slot loaded from the title: back on the floor saved.</summary>
    private void Reboot()
    {
        Boot();
        Type("Jump", "UIValidate", "wait 30", "UIValidate", "wait 600");
    }

    [Fact]
    public void EasyModeChosenLeftOfTheBaseDifficultyHalvesTheEnemiesLifeAndDifficultyOneChosenAfterRaisesItBothThroughAReboot()
    {
        Boot();
        Type("Jump", "UIValidate", "wait 120", "UIValidate", "wait 960", "cheat LoadWorld Lobby", "wait 360");
        LobbyTests.Walk(Lobby.DifficultyX);
        Type("Interact", "-UIHorizontal", "wait 40", "UICancel");
        Assert.True(PersistentGameData.instance.allData.easyModeEnabled);
        LobbyTests.TakeElevator();
        Type("cheat GoToLevelShop", "wait 600");
        Assert.Equal(15f, ShopEnemyMaxLife);
        Reboot();
        Assert.Equal(15f, ShopEnemyMaxLife);

        // Difficulty 1 in place of easy mode: easy mode's half life goes, and the new half more stays through a reboot.
        Type("cheat LoadWorld Lobby", "wait 360");
        LobbyTests.Walk(Lobby.DifficultyX);
        Type("Interact", "UIHorizontal", "wait 40", "UIHorizontal", "wait 40", "UICancel");
        Assert.Equal(1, PersistentGameData.instance.allData.currentDifficultyIndex);
        LobbyTests.TakeElevator();
        Type("cheat GoToLevelShop", "wait 600");
        Reboot();
        Assert.Equal(45f, ShopEnemyMaxLife);
    }
}
