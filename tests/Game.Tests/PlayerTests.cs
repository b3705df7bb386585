/*
 * Drives the player through scripted input lines and checks movement in a run's rooms: the zip
 * line, jumping, dashing, hanging from a hook point, dropping through a one-way platform, sticking
 * to a wall, the scythe's two-hit combo on a breakable, and the console's soul-counter cheat. Each
 * test starts a run or just boots, then reads transform positions and the named states of the
 * player's state machine right after the input that should cause them. As the x checks show, a
 * leading minus on an axis input pushes it the negative way.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class PlayerTests : RunPlay
{
    [Fact]
    public void ThePlayerRunsJumpsRidesTheZipLineAndDashesInTheRunsRooms()
    {
        StartRun();
        PlayerDeathApprenticeControllableController player = ToFloor("Traps");
        Type("-Horizontal 50");
        Assert.InRange(player.transform.position.x, -3.5f, -2.5f);
        // RideZipLine must return more than 8.5, and afterwards the player is back at y 0,
        // compared to two decimals.
        Assert.True(RideZipLine() > 8.5f);
        Assert.Equal(0f, player.transform.position.y, 2);

        Type("Jump 20");
        Assert.True(player.transform.position.y > 2f);
        Type("wait 60", "-Horizontal 5");
        float before = player.transform.position.x;
        Type("Skill");
        // Dash is checked straight after Skill, before any wait; the wait that follows lets it
        // carry the player more than 4 units left of where it started.
        Assert.True(player.Statemachine.IsStateActive("Dash"));
        Type("wait 30");
        Assert.True(player.transform.position.x < before - 4f);

        // Right held from the top of the ride: the boost jump pushes right for its quarter second
        // only, then the air speed carries it about 7 m before it lands.
        LobbyTests.Walk(-3f);
        Type("Vertical 100");
        // Polls one wait step at a time, capped at 300, so a ride that never ends fails the
        // asserts instead of hanging the test.
        for (int i = 0; i < 300 && player.Statemachine.IsStateActive("Zipline"); i++)
        {
            Type("wait 1");
        }
        float top = player.transform.position.x;
        Type("Horizontal 50");
        Assert.InRange(player.transform.position.x, top, top + 9f);
        Assert.True(player.groundCheck.IsGrounded);
    }

    [Fact]
    public void AJumpIntoTheHookPointHangsThePlayerAndDownWithCrouchDropsItThroughTheOneWayPlatform()
    {
        StartRun();
        PlayerDeathApprenticeControllableController player = ToFloor("Traps");
        Type("-Horizontal 80", "Jump 20", "wait 60");
        Assert.True(player.Statemachine.IsStateActive("Hooked"));
        // The hang height is compared to one decimal.
        Assert.Equal(3.5f, player.transform.position.y, 1);
        Type("Jump", "wait 90");
        Assert.True(player.Statemachine.IsStateActive("NormalMovement") && player.groundCheck.IsGrounded);

        // Two jumps in a row bring the player back up to 3.5; down with crouch must then take it
        // to 0.
        Type("-Horizontal 40", "Jump 25", "Jump 25", "wait 60");
        Assert.Equal(3.5f, player.transform.position.y, 1);
        Type("-Vertical+Crouch 5", "wait 60");
        Assert.Equal(0f, player.transform.position.y, 1);
    }

    [Fact]
    public void AJumpHeldTowardTheWallSticksThePlayerToIt()
    {
        PlayerDeathApprenticeControllableController player = StartRun();
        // The second horizontal input, after the jump, keeps pressing toward the wall while
        // airborne.
        Type("-Horizontal 200", "Jump 20", "-Horizontal 30");
        Assert.True(player.Statemachine.IsStateActive("StickOnWall"));
    }

    [Fact]
    public void TheScythesSecondPressInTimeChainsItsComboOnTheForgesBreakable()
    {
        StartRun();
        Type("cheat GoToLevelForge", "wait 300", "-Horizontal 90");
        SimpleBreakableGPEBehaviour breakable = Object.FindObjectOfType<SimpleBreakableGPEBehaviour>();
        ClassicHealthManager life = breakable.GetComponent<ClassicHealthManager>();

        // The second Attack comes 18 steps after the first, so both hits land and life falls by
        // the first two combo damages. A third Attack then turns off the first toDisableOnDeath
        // object.
        Type("Attack", "wait 18", "Attack", "wait 30");
        Assert.Equal(RunRooms.BreakableLife - PlayerPrefab.AttackDamages[0] - PlayerPrefab.AttackDamages[1], life.CurrentLife);
        Type("Attack", "wait 30");
        Assert.False(breakable.toDisableOnDeath[0].activeSelf);
    }

    [Fact]
    public void TheConsoleSetsTheSoulCounterOnlyInRangeAndNamesAnUnknownCommand()
    {
        Boot();
        Type("cheat SetSoulCounterTo 1234");
        Assert.Equal(1234, SoulCounterManager.singleton.save.soulCounterValue);
        // Both values are out of range, one above and one below, so the counter keeps 1234.
        Type("cheat SetSoulCounterTo 1000000000", "cheat SetSoulCounterTo -5");
        Assert.Equal(1234, SoulCounterManager.singleton.save.soulCounterValue);
        Type("cheat NoSuchCommand");
        // The unknown command's message must be the last line of the console output.
        Assert.Equal("command not found: NoSuchCommand", CUDLR.Console.Output[CUDLR.Console.Output.Count - 1]);
    }
}
