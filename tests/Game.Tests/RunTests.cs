/*
 * Opens the floor menu at the elevator, cancels it, and checks that the player leaves the Wait
 * state and can walk again. It drives input through the static helpers of StartTests rather than a
 * base class.
 */
using Host;
using UnityEngine;
using Xunit;

public class RunTests
{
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
        // Moving more than a unit left shows that control is really back, beyond the state's name.
        Assert.True(player.controller.transform.position.x < x - 1f);
    }
}
