using Host;
using Magic.Gameplay.GameRunEvents;
using Magic.RoomEditor;
using UnityEngine;
using Xunit;

public class RunTests
{
    [Fact]
    public void AnEmptySlotStartsARunInTheFirstWorldWithThePlayerInItsRoom()
    {
        StartTests.StartRun();

        DALevelManager levels = DALevelManager.singleton;
        Assert.Equal(RunData.WorldName, DeathApPlayerData.Instance.GetCurrentLevel(0));
        Assert.Equal("W1_Start", levels.currentLevelLayout.name);
        RoomData room = Object.FindObjectOfType<RoomData>();
        Assert.Equal("Room_W1_Start", room.gameObject.scene.name);
        Assert.True(room.Contains(PlayerSpawner.GetFirstPlayer().controller.transform.position));
        Assert.Equal(GameRunManager.EGameRunState.Running, DA_GameRunManager.singleton.CurrentState);
        Assert.Equal(1, PersistentGameData.instance.allData.runCount);
    }

    [Fact]
    public void CancellingTheFloorMenuGivesThePlayerBack()
    {
        StartTests.StartRun();
        StartTests.Inputs("Horizontal 100", "Interact", "wait 90");
        ElevatorLevelSelectionUI menu = Object.FindObjectOfType<ElevatorLevelSelectionUI>();
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        Assert.True(menu.IsDisplay);
        Assert.True(player.Statemachine.IsStateActive("Wait"));

        StartTests.Inputs("UICancel", "wait 90");
        Assert.False(menu.IsDisplay);
        Assert.True(player.Statemachine.IsStateActive("NormalMovement"));
        float x = player.controller.transform.position.x;
        GameHost.Input("-Horizontal 20");
        Assert.True(player.controller.transform.position.x < x - 1f);
    }
}
