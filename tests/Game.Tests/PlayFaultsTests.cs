using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Faults seen in play (issue 33): movement, combat, death, enemies, level elements and camera.</summary>
public class PlayFaultsTests : RunPlay
{
    [Fact]
    public void TheOneWayPlatformIsGroundAgainAfterADropAndNeverAWallAndAJumpWithNoAirJumpLeftDoesNothing()
    {
        PlayerDeathApprenticeControllableController player = StartRun();
        Type("-Horizontal 120", "Jump 10", "Jump 25", "wait 60");
        // The second jump, pressed inside the platform, is an air jump, not a wall jump off its side.
        Assert.Equal(-10f, player.transform.position.x, 1);
        Assert.Equal(3.5f, player.transform.position.y, 1);
        Type("-Vertical+Crouch 5", "wait 60", "Jump 25", "Jump 25", "wait 60");
        Assert.Equal(3.5f, player.transform.position.y, 1);

        Type("Jump 10", "Jump 10", "wait 5", "Jump", "wait 30");
        Assert.Equal(-10f, player.transform.position.x, 1);
        Assert.True(player.Statemachine.IsStateActive("NormalMovement"));
    }

    [Fact]
    public void InAFightTheDashHelperTheRestAttackTheChargeAndAnEmptySpellSlotDoWhatTheirDataSays()
    {
        List<string> exceptions = new List<string>();
        Application.LogCallback log = (message, stack, type) =>
        {
            if (type == LogType.Exception)
            {
                exceptions.Add(message);
            }
        };
        StartRun();
        PlayerDeathApprenticeControllableController player = ToFloor("Fight");
        PlayerMeleeFightComponent fight = player.GetComponent<PlayerMeleeFightComponent>();
        Application.logMessageReceived += log;
        Type("-Horizontal 5", "Skill", "wait 15");
        float afterDash = player.transform.position.x;
        Type("Attack");
        Assert.True(player.transform.position.x < afterDash - 1f);

        for (int i = 0; i < 6 && !fight.restingWeapon.IsRestAtkReady; i++)
        {
            Type("Attack", "wait 20");
        }
        Assert.True(fight.restingWeapon.IsRestAtkReady);
        // Tried again after the enemy's hit, which stuns the player a moment.
        for (int i = 0; i < 3 && fight.restingWeapon.IsRestAtkReady; i++)
        {
            Type("wait 30", "RestEngaged 5 Attack");
        }
        Assert.True(fight.UseRestWeaponAttack);
        Assert.Equal(0f, fight.restingWeapon.RestAtkRatio);

        Type("wait 60", "Attack 70", "wait 30", "AttackSpecial", "wait 30");
        Application.logMessageReceived -= log;
        Assert.Empty(exceptions);
        ManaManager mana = player.GetComponent<ManaManager>();
        Assert.Equal(mana.CurrentMaxMana, mana.CurrentMana);
    }
}
