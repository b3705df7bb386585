using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Classes that the player's and the enemies' prefabs hold, seen acting in play.</summary>
public class JoinedCombatTests : RunPlay
{
    [Fact]
    public void TheScythesFirstAttackMakesTheDashReadyAgainAndTurnsThePlayerToTheEnemyBehindIt()
    {
        StartRun();
        ToFloor("Fight");
        Type("-Horizontal 55", "Horizontal 2");
        Assert.Equal(1f, Player.uturnHandler.GetSpriteDirection());
        Type("Attack", "wait 5");
        Assert.Equal(-1f, Player.uturnHandler.GetSpriteDirection());

        // Away from the enemy: half a second after a dash, the next waits out its cooldown; an attack between them ends it.
        Type("wait 20", "Horizontal 2", "Skill", "wait 42", "Skill");
        Assert.False(Player.Statemachine.IsStateActive("Dash"));
        Type("wait 60", "Skill", "wait 16", "Attack", "wait 26", "Skill");
        Assert.True(Player.Statemachine.IsStateActive("Dash"));
    }

    [Fact]
    public void ASpellsCastSendsTheBookToItsPlaceAndLeavesAZoneThatSlowsTheEnemyInIt()
    {
        StartRun();
        Type("cheat AddWeaponToPlayer Spell0");
        ToFloor("Fight");
        BookHolder holder = Player.GetComponent<BookHolder>();
        Type("-Horizontal 55");
        BaseControllerMovement enemy = Object.FindObjectsOfType<BaseControllerMovement>().Single(m => m.name.StartsWith(RunRooms.GroundEnemy));
        float away = Vector2.Distance(holder.AttachedBook.transform.position, holder.bookAttack.transform.position);
        Type("AttackSpecial", "wait 20");
        Assert.True(Vector2.Distance(holder.AttachedBook.transform.position, holder.bookAttack.transform.position) < away - 1f);
        // The enemy comes to the player, into the zone, and is slowed there.
        Type("wait 60");
        Assert.Equal(1f + PlayerPrefab.SlowZoneModifier, enemy.GlobalMoveMultiplier);
        Type("wait 200");
        Assert.Equal(1f, enemy.GlobalMoveMultiplier);
        Assert.True(Vector2.Distance(holder.AttachedBook.transform.position, holder.booktarget.transform.position) < 0.2f);
    }
}
