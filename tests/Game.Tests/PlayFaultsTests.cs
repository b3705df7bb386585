/*
 * Play-fault tests on a run: one-way platform moves, dash, rest attack, charge and an empty spell
 * slot, an enemy killed mid-swing, the flyer's dive, player death, the key door, the shortcut, the
 * crusher wall and the camera's clip planes. Each test starts a run through RunPlay, often moves
 * to a named floor with ToFloor, drives typed input, and reads positions, state machine states,
 * health and singletons.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Magic.StateMachine;
using UnityEngine;
using Xunit;

/// <summary>Faults seen in play: movement, combat, death, enemies, level elements and camera.</summary>
public class PlayFaultsTests : RunPlay
{
    [Fact]
    public void TheOneWayPlatformIsGroundAgainAfterADropAndNeverAWallAndAJumpWithNoAirJumpLeftDoesNothing()
    {
        PlayerDeathApprenticeControllableController player = StartRun();
        // Left for 120 frames, then two jumps, which leave the player on the platform's top at x
        // -10 and y 3.5.
        Type("-Horizontal 120", "Jump 10", "Jump 25", "wait 60");
        // The second jump, pressed inside the platform, is an air jump, not a wall jump off its side.
        Assert.Equal(-10f, player.transform.position.x, 1);
        Assert.Equal(3.5f, player.transform.position.y, 1);
        // Down with crouch drops through the platform. The two jumps must land on it again, so
        // after a drop it is ground once more.
        Type("-Vertical+Crouch 5", "wait 60", "Jump 25", "Jump 25", "wait 60");
        Assert.Equal(3.5f, player.transform.position.y, 1);

        // The two jumps use the jumps available. A third Jump 5 frames later must leave x
        // unchanged and NormalMovement active.
        Type("Jump 10", "Jump 10", "wait 5", "Jump", "wait 30");
        Assert.Equal(-10f, player.transform.position.x, 1);
        Assert.True(player.Statemachine.IsStateActive("NormalMovement"));
    }

    [Fact]
    public void InAFightTheDashHelperTheRestAttackTheChargeAndAnEmptySpellSlotDoWhatTheirDataSays()
    {
        List<string> exceptions = new List<string>();
        // Collects only exceptions, and only from the fight onward, since the handler is added
        // after reaching the floor.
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
        // The attack right after the dash must carry the player more than a metre further left.
        Type("Attack");
        Assert.True(player.transform.position.x < afterDash - 1f);

        // Up to six attacks, 20 frames apart, to make the rest attack ready.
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
        // The rest attack was used, so its ratio is back at zero.
        Assert.True(fight.UseRestWeaponAttack);
        Assert.Equal(0f, fight.restingWeapon.RestAtkRatio);

        // A 70-frame charged attack, then the special with an empty spell slot. No exception may
        // be logged and mana stays full.
        Type("wait 60", "Attack 70", "wait 30", "AttackSpecial", "wait 30");
        Application.logMessageReceived -= log;
        Assert.Empty(exceptions);
        ManaManager mana = player.GetComponent<ManaManager>();
        Assert.Equal(mana.CurrentMaxMana, mana.CurrentMana);
    }

    [Fact]
    public void AnEnemyKilledMidSwingNeverHitsOrMovesAgainTheChargingFlyerDivesAndAKilledPlayerStaysDead()
    {
        StartRun();
        PlayerDeathApprenticeControllableController player = ToFloor("Fight");
        Type("-Horizontal 55");
        ClassicHealthManager enemy = Object.FindObjectsOfType<ClassicHealthManager>().Single(h => h.name.StartsWith(RunRooms.GroundEnemy));
        StateMachine machine = enemy.GetComponent<StateMachine>();
        FightCollider enemyCol = enemy.GetComponentInChildren<FightCollider>();
        DamageReceiver receiver = player.GetComponent<DamageReceiver>();
        int hitsAfterDeath = 0;
        // Counts hits on the player from the enemy's own collider that land after the enemy is
        // dead.
        receiver.OnReceiveHit += col => hitsAfterDeath += col == enemyCol && enemy.IsDead ? 1 : 0;
        // Attacks until one more hit of the first attack's damage would kill the enemy.
        for (int i = 0; i < 10 && enemy.CurrentLife > PlayerPrefab.AttackDamages[0]; i++)
        {
            Type("Attack", "wait 30");
        }
        // Waits, for at most 300 frames, for the enemy's Attack state, so the killing hit lands
        // mid-swing.
        for (int i = 0; i < 300 && !machine.IsStateActive("Attack"); i++)
        {
            Type("wait 1");
        }
        Type("Attack", "wait 30");
        Assert.True(enemy.IsDead);
        Assert.Equal(0, hitsAfterDeath);

        // Ten metres away a live enemy would lose its target; the dead one is gone.
        Type("-Horizontal 135", "wait 60");
        // A destroyed enemy compares equal to null under Unity's == operator; otherwise it must
        // still be in Dead.
        Assert.True(enemy == null || machine.IsStateActive("Dead"));

        // The charging flyer at the room's far left circles above the player and dives at it.
        for (int i = 0; i < 900 && !(receiver.lastFightCollider && receiver.lastFightCollider.transform.root.name.StartsWith(RunRooms.ChargingFlyer)); i++)
        {
            Type("wait 1");
        }
        Assert.StartsWith(RunRooms.ChargingFlyer, receiver.lastFightCollider.transform.root.name);

        // Waits, for at most 1800 frames, for the player to die.
        for (int i = 0; i < 1800 && !player.healthManager.IsDead; i++)
        {
            Type("wait 1");
        }
        Assert.True(player.healthManager.IsDead);
        float x = player.transform.position.x;
        Type("wait 30", "Horizontal 60");
        Assert.True(player.Statemachine.IsStateActive("Dead"));
        // Only pushed a little by the bodies around it, not walked away.
        Assert.InRange(player.transform.position.x, x - 1f, x + 1f);
    }

    [Fact]
    public void TheKeyDoorHoldsThePlayerTillItOpensAShortcutTeleportsAndTheCrusherWallCrushesAnEnemyHitAgainstIt()
    {
        StartRun();
        PlayerDeathApprenticeControllableController player = ToFloor("Traps");
        Type("Horizontal 60");
        // Moving right for 60 frames, the closed door keeps the player short of its x.
        Assert.True(player.transform.position.x < RunRooms.KeyDoorX - 0.5f);
        // The lever, then the door, where the leaf stops the player.
        Type("-Horizontal 21", "Interact", "Horizontal 40", "Interact", "Horizontal 30");
        Assert.True(player.transform.position.x > RunRooms.KeyDoorX + 1f);

        // The shortcut statue at the room's far left, unlocked on the way; held OpenShortcut opens its menu.
        Type("-Horizontal 300", "Horizontal 150", "OpenShortcut+Vertical 30 Validate");
        // The shortcut teleports the player to x -19.
        Assert.Equal(-19f, player.transform.position.x, 1);

        // A dash passes the mini boss on the way.
        Type("cheat GoToLevelMiniBoss", "wait 300", "-Horizontal 80", "-Horizontal+Skill 5", "-Horizontal 60");
        WallCrushBehaviour crush = Object.FindObjectOfType<WallCrushBehaviour>();
        float max = crush.healthManager.CurrentMaxLife;
        for (int i = 0; i < 10 && crush.healthManager.CurrentLife == max; i++)
        {
            Type("-Horizontal 2", "Attack", "wait 20");
        }
        // The crusher loses the attack's damage plus half its max life. For example, a max of 100
        // and a hit of 10 leave 100 - 10 - 50 = 40.
        Assert.Equal(max - PlayerPrefab.AttackDamages[0] - max / 2f, crush.healthManager.CurrentLife);
    }

    [Fact]
    public void TheClipPlanesAreOnTheCameraThePlayerCameraDrivesWhichSwitchesToCinematicsOnce()
    {
        StartRun();
        Type("cheat LoadWorldBoss", "wait 300");
        ClassicPlayerCamera playerCamera = ClassicPlayerCamera.singleton;
        Assert.Same(playerCamera.CameraComp, Camera.main);
        Assert.Same(Camera.main, CameraWorldClipPlanes.singleton.clipPlaneWorldSpaces.Single().camera);
        // The near plane is the foreground depth minus camera z, at least 0.1, less 0.02. For
        // example, foreground 5 with camera z -10 gives 15 - 0.02 = 14.98.
        Assert.Equal(Mathf.Max(0.1f, CameraWorldClipPlanes.singleton.foreground - Camera.main.transform.position.z) - 0.02f, Camera.main.nearClipPlane, 3);
        // Exactly one CameraSwitching component exists, so the switch to cinematics happens once.
        Assert.Single(playerCamera.GetComponents<CameraSwitching>());
    }
}
