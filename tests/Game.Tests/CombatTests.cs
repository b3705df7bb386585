using Host;
using Magic.StateMachine;
using UnityEngine;
using Xunit;

public class CombatTests
{
    private static GameObject Floor()
    {
        GameObject floor = new GameObject("Floor", typeof(BoxCollider2D));
        floor.GetComponent<BoxCollider2D>().size = new Vector2(60f, 1f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        return floor;
    }

    private static void Boot()
    {
        PlayerSpawner.SpawnedPlayers.Clear();
        GameHost.Boot(StartTests.NewDataPath());
        Floor();
    }

    [Fact]
    public void EnemySeesThePlayerWalksToItAndHitsIt()
    {
        Boot();
        GameObject player = PlayerPrefab.Spawn(Vector3.zero);
        ClassicHealthManager life = player.GetComponent<ClassicHealthManager>();
        MagicCustomController enemy = EnemyPrefab.Build(new Vector3(5f, 0f, 0f));
        StateMachine machine = enemy.GetComponent<StateMachine>();
        float full = life.CurrentLife;

        GameHost.Frames(20);
        Assert.True(machine.IsStateActive("Surprised") || machine.IsStateActive("Combat"));
        GameHost.Frames(60 * 3);

        Assert.True(enemy.transform.position.x < 3f);
        Assert.True(life.CurrentLife < full);
    }

    [Fact]
    public void AGivenStatusTicksDamageAndEndsAfterItsDuration()
    {
        Boot();
        MagicCustomController enemy = EnemyPrefab.Build(Vector3.zero, 10f, 30f);
        ClassicHealthManager life = enemy.GetComponent<ClassicHealthManager>();
        StatusBehavior statuses = enemy.GetComponent<StatusBehavior>();
        Status_ModifyHealth_Action burn = ScriptableObject.CreateInstance<Status_ModifyHealth_Action>();
        burn.healthValueHandle.defaultValue = -4f;
        Statu_GameActionOverTimeData burning = ScriptableObject.CreateInstance<Statu_GameActionOverTimeData>();
        burning.durationHandle.defaultValue = 1f;
        burning.tickInterval = 0.5f;
        burning.onTickActions = new GameAction[] { burn };
        AddStatuGameAction give = ScriptableObject.CreateInstance<AddStatuGameAction>();
        give.effect = new GenericStatusData[] { burning };

        give.Action(enemy.GetComponent<DamageReceiver>(), null);
        give.Action(enemy.GetComponent<DamageReceiver>(), null);
        Assert.Single(statuses.AllEffects);
        GameHost.Frames(90);

        Assert.Empty(statuses.AllEffects);
        Assert.Equal(22f, life.CurrentLife);
    }

    [Fact]
    public void AtZeroLifeTheEnemyDiesOnceAndStaysDead()
    {
        Boot();
        MagicCustomController enemy = EnemyPrefab.Build(Vector3.zero, 10f, 30f);
        StateMachine machine = enemy.GetComponent<StateMachine>();
        DamageReceiver receiver = enemy.GetComponent<DamageReceiver>();
        GameHost.Frame();

        receiver.OnTouch(null, 20f, default, null, null);
        Assert.False(machine.IsStateActive("Dead"));
        receiver.OnTouch(null, 20f, default, null, null);
        receiver.OnTouch(null, 20f, default, null, null);

        Assert.True(enemy.GetComponent<ClassicHealthManager>().IsDead);
        Assert.True(machine.IsStateActive("Dead"));
        Assert.False(machine.TransitionTo("Combat"));
        Assert.False(receiver.CanApplyDamage(null, null));
    }

    [Fact]
    public void TheEnemyGoesBackRoamingOnceThePlayerIsDead()
    {
        Boot();
        GameObject player = PlayerPrefab.Spawn(Vector3.zero);
        ClassicHealthManager life = player.GetComponent<ClassicHealthManager>();
        MagicCustomController enemy = EnemyPrefab.Build(new Vector3(3f, 0f, 0f), 60f);

        GameHost.Frames(60 * 5);

        Assert.True(life.IsDead);
        Assert.True(enemy.GetComponent<StateMachine>().IsStateActive("Roaming"));
    }

    [Fact]
    public void LeaveOneHPTakesThePlayerDownToOneLifeOnce()
    {
        Boot();
        ClassicHealthManager life = PlayerPrefab.Spawn(Vector3.zero).GetComponent<ClassicHealthManager>();
        LeaveOneHPToPlayer action = ScriptableObject.CreateInstance<LeaveOneHPToPlayer>();
        action.applyPermanentDamage = true;
        action.permanentDamagePercentage = 50f;

        action.Action(null);
        action.Action(null);

        Assert.False(life.IsDead);
        Assert.Equal(1f, life.CurrentLife);
        Assert.Equal(50f, life.CurrentMaxLife);
    }

    [Fact]
    public void AFlyingEnemyRoamsInTheAirThenCirclesAboveThePlayerItSees()
    {
        Boot();
        new GameObject("Room").AddComponent<Magic.RoomEditor.RoomData>().area = new Rect(-30f, -2f, 60f, 16f);
        GameObject player = PlayerPrefab.Spawn(Vector3.zero);
        MagicCustomController flyer = EnemyPrefab.Build(new Vector3(20f, 4f, 0f), 0f, 30f, true);
        Random.InitState(7);
        StateMachine machine = flyer.GetComponent<StateMachine>();

        float lowest = float.MaxValue;
        for (int i = 0; i < 60 * 4; i++)
        {
            GameHost.Frame();
            lowest = Mathf.Min(lowest, flyer.transform.position.y);
        }
        Assert.True(machine.IsStateActive("Roaming"));
        Assert.True(lowest > 4f - 3.5f);
        Assert.InRange(Vector2.Distance(flyer.transform.position, new Vector2(20f, 4f)), 0.01f, 3.5f);

        // Seen, it flies to either side of the player in turn, never below the player's feet nor far.
        player.transform.position = new Vector3(16f, 0f, 0f);
        GameHost.Frames(60);
        lowest = float.MaxValue;
        float left = 0f, right = 0f;
        for (int i = 0; i < 60 * 6; i++)
        {
            GameHost.Frame();
            Vector3 toFlyer = flyer.transform.position - player.transform.position;
            lowest = Mathf.Min(lowest, toFlyer.y);
            left = Mathf.Min(left, toFlyer.x);
            right = Mathf.Max(right, toFlyer.x);
        }
        Assert.True(machine.IsStateActive("Combat") || machine.IsStateActive("Attack"));
        Assert.True(lowest > -0.01f);
        Assert.InRange(left, -3.5f, -0.3f);
        Assert.InRange(right, 0.3f, 4.5f);
    }

    [Fact]
    public void AKeepAwayEnemyBacksOffFromAClosePlayer()
    {
        Boot();
        GameObject player = PlayerPrefab.Spawn(Vector3.zero);
        MagicCustomController enemy = EnemyPrefab.Build(new Vector3(4f, 0f, 0f), 0f, 30f, false, true);
        GameHost.Frames(20);
        Assert.True(enemy.GetComponent<StateMachine>().IsStateActive("Combat"));

        player.transform.position = new Vector3(2.5f, 0f, 0f);
        GameHost.Frames(60);

        Assert.True(enemy.transform.position.x > 4f);
        float settled = enemy.transform.position.x;
        GameHost.Frames(60);

        // Once in range it stops asking to move and holds there, drifting neither way.
        Assert.Equal(settled, enemy.transform.position.x, 3);
        float gap = settled - player.transform.position.x;
        Assert.InRange(gap, EnemyPrefab.KeepAwayMin, EnemyPrefab.KeepAwayMax);
    }

    [Fact]
    public void AFightZoneStrikesAfterItsDelayForItsTimeThenRestsThroughItsCooldown()
    {
        Boot();
        ActivatableFightCollider zone = FightZone.Build(new Vector3(10f, 0f, 0f), 10f, 0.5f, 0.5f, 2f);
        GameObject player = PlayerPrefab.Spawn(Vector3.zero);
        ClassicHealthManager life = player.GetComponent<ClassicHealthManager>();
        float full = life.CurrentLife;
        GameHost.Frames(5);

        player.transform.position = new Vector3(10f, 0f, 0f);
        GameHost.Frames(15);
        Assert.False(zone.fightColliderGO.activeSelf);
        GameHost.Frames(25);
        Assert.True(zone.fightColliderGO.activeSelf && zone.attackVFX.activeSelf);
        Assert.Equal(full - 10f, life.CurrentLife);
        GameHost.Frames(30);
        Assert.False(zone.fightColliderGO.activeSelf);

        // Triggered again while cooling down, it stays off.
        zone.Activate(true);
        GameHost.Frames(60);
        Assert.False(zone.fightColliderGO.activeSelf);
    }
}
