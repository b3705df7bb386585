/*
 * Plays combat on run floors through the Type helper of RunPlay, which takes input lines and wait
 * lines, and asserts on the health managers and state machines found in the scene.
 * NearTheGroundEnemy starts a run, moves to the fight floor and walks left, then returns the one
 * ClassicHealthManager whose name starts with RunRooms.GroundEnemy. Every test but the last begins
 * next to that enemy. The tests check the enemy's approach, stun and death with a money drop, the
 * burn its hit leaves, the player's death screen, and a mini-boss frozen by a trap.
 */
using System.Linq;
using Host;
using Magic.StateMachine;
using UnityEngine;
using Xunit;

public class CombatTests : RunPlay
{
    /// <summary>The fight floor, the player a few steps toward the ground enemy's post; that enemy.</summary>
    private ClassicHealthManager NearTheGroundEnemy()
    {
        StartRun();
        ToFloor("Fight");
        Type("-Horizontal 55");
        // Single throws unless exactly one such object exists, so a second matching enemy fails
        // the test here.
        return Object.FindObjectsOfType<ClassicHealthManager>().Single(h => h.name.StartsWith(RunRooms.GroundEnemy));
    }

    [Fact]
    public void TheFightRoomsEnemyWalksToThePlayerHitsItIsStunnedAndDiesByItsHitsDroppingMoney()
    {
        ClassicHealthManager enemy = NearTheGroundEnemy();
        StateMachine machine = enemy.GetComponent<StateMachine>();
        ClassicHealthManager life = Player.healthManager;
        Type("wait 90");
        // After the wait, the enemy must be fighting and east of x = -7, having walked to the
        // player and cut its life.
        Assert.True(machine.IsStateActive("Combat") || machine.IsStateActive("Attack"));
        Assert.True(enemy.transform.position.x > -7f);
        Assert.True(life.CurrentLife < life.CurrentMaxLife);

        bool stunned = false;
        // At most ten attack rounds, stopping early once the enemy is dead. Stun counts as seen if
        // any round showed it.
        for (int i = 0; i < 10 && !enemy.IsDead; i++)
        {
            Type("Attack", "wait 20");
            stunned |= machine.IsStateActive("Stun");
        }
        Assert.True(stunned);
        Assert.True(machine.IsStateActive("Dead"));
        // Its reward, a bag of money, flies to the player.
        Type("wait 240");
        Assert.True(EconomyTests.Gold >= EconomyScene.SoulBagValue, "gold " + EconomyTests.Gold);
    }

    [Fact]
    public void TheGroundEnemysHitStunsThePlayerAndBurnsIt()
    {
        NearTheGroundEnemy();
        StatusBehavior statuses = Player.GetComponent<StatusBehavior>();
        // Waits one step at a time, up to 180 steps, for the first status effect, so the
        // assertions read the state right after the hit.
        for (int i = 0; i < 180 && statuses.AllEffects.Count == 0; i++)
        {
            Type("wait 1");
        }
        Assert.True(Player.Statemachine.IsStateActive("Wait"));
        Assert.Single(statuses.AllEffects);
        // Its first tick comes before the enemy's next hit.
        Type("wait 40");
        // Expected life is the max less one enemy hit and one burn tick.
        Assert.Equal(Player.healthManager.CurrentMaxLife - RunRooms.EnemyDamage - RunRooms.BurnDamage, Player.healthManager.CurrentLife);
    }

    [Fact]
    public void ThePlayerLeftToTheEnemysHitsDiesAndReachesTheDeathScreen()
    {
        NearTheGroundEnemy();
        // Up to 40 waits of 60, stopping at death. The player sends no input, so only the enemy's
        // hits act.
        for (int i = 0; i < 40 && !Player.healthManager.IsDead; i++)
        {
            Type("wait 60");
        }
        Assert.True(Player.healthManager.IsDead);
        Type("wait 240");
        Assert.True(Object.FindObjectsOfType<DeathScreenUI>().Any(screen => screen.IsDisplay));
    }

    [Fact]
    public void TheMiniBossLuredIntoTheFrostTrapFreezesThenItsHitLeavesThePlayerOneLifeWhichLightsTheLowLifeEffectTillHealed()
    {
        StartRun();
        GameObject lowLife = Object.FindObjectOfType<DeathApprenticeLifeBarUI>().lowLifeEffect;
        Assert.False(lowLife.activeSelf);
        Type("cheat GoToLevelMiniBoss", "wait 300", "-Horizontal 50");
        StateMachine boss = Object.FindObjectsOfType<StateMachine>().Single(m => m.name.StartsWith(RunRooms.MiniBoss));
        ClassicHealthManager life = Player.healthManager;
        bool frozen = false;
        // Steps one frame at a time until the first loss of life, recording whether any frame
        // showed the boss in Freeze.
        for (int i = 0; i < 300 && life.CurrentLife == life.CurrentMaxLife; i++)
        {
            Type("wait 1");
            frozen |= boss.IsStateActive("Freeze");
        }
        Assert.True(frozen);
        Assert.Equal(1f, life.CurrentLife);
        Assert.True(lowLife.activeSelf);
        // A snack's charge of anima, used, heals 25.
        Type("cheat GiveFood Snack", "wait 30", "AnimaHold");
        // The 1 life left plus the snack's 25 gives 26, which also turns the low-life effect off.
        Assert.Equal(26f, life.CurrentLife);
        Assert.False(lowLife.activeSelf);
    }
}
