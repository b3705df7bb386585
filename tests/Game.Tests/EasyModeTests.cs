using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Easy mode chosen at the lobby's difficulty NPC.</summary>
public class EasyModeTests : RunPlay
{
    [Fact]
    public void EasyModeChosenLeftOfTheBaseDifficultyHalvesTheEnemiesLifeInTheNextRun()
    {
        LobbyTests.InLobby();
        LobbyTests.Walk(Lobby.DifficultyX);
        Type("Interact", "-UIHorizontal", "wait 40", "UICancel");
        Assert.True(PersistentGameData.instance.allData.easyModeEnabled);
        LobbyTests.TakeElevator();
        Type("cheat GoToLevelShop", "wait 600");
        ClassicHealthManager enemy = Object.FindObjectsOfType<BasicObjectSpawner>().Single(s => s.category == EconomyRoom.EnemyCategory).SpawnedObj[0].GetComponent<ClassicHealthManager>();
        Assert.Equal(15f, enemy.CurrentMaxLife);
    }
}
