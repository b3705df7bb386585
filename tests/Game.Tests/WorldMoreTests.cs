using Host;
using Magic.Generator;
using Magic.RoomEditor;
using Rewired;
using UnityEngine;
using Xunit;

public class WorldMoreTests
{
    private static GameObject BootInRoom()
    {
        GameHost.Boot(StartTests.NewDataPath());
        FirstScene.Splash.gameObject.SetActive(false);
        TestRoom.Build();
        GameObject player = PlayerPrefab.Spawn(Vector3.zero);
        GameHost.Frames(5);
        return player;
    }

    [Fact]
    public void DashTrapStrikesThePlayerWhoDashesOverIt()
    {
        GameObject player = BootInRoom();
        ClassicHealthManager health = player.GetComponent<ClassicHealthManager>();
        WorldMore.DashTrap(new Vector3(2f, 0f, 0f), 15f);
        GameHost.Frames(2);
        float full = health.CurrentLife;

        GameHost.Frames(60);
        Assert.Equal(full, health.CurrentLife);
        GameHost.Press("Skill");
        GameHost.Frames(30);
        Assert.Equal(full - 15f, health.CurrentLife);
    }

    [Fact]
    public void PlayerHitsBounceItOffABumperAndBreakABreakable()
    {
        GameObject player = BootInRoom();
        SimpleBreakableGPEBehaviour breakable = WorldMore.Breakable(new Vector3(-1.5f, 0f, 0f), 5f);
        GameObject shell = breakable.toDisableOnDeath[0];
        WorldMore.Bumper(new Vector3(1.5f, 0f, 0f), 20f);
        GameHost.Frames(2);

        GameHost.Press("Attack");
        GameHost.Frames(10);
        Assert.True(player.transform.position.y > 1f);
        Assert.True(shell.activeSelf);

        GameHost.Frames(120);
        ReInput.SetAxis(ReInput.mapping.GetAction("Horizontal").id, -1f);
        GameHost.Frames(2);
        ReInput.SetAxis(ReInput.mapping.GetAction("Horizontal").id, 0f);
        GameHost.Frames(30);
        GameHost.Press("Attack");
        GameHost.Frames(30);
        Assert.False(shell.activeSelf);
    }

    [Fact]
    public void ElevatorDoorTakesThePlayerToItsPairedDoorAndHandsControlBack()
    {
        GameObject player = BootInRoom();
        UserControllableSimple user = player.GetComponent<UserControllableSimple>();
        WorldMore.ElevatorDoor("Lift", new Vector3(1f, 0f, 0f));
        GPEDoorTeleporter arrival = WorldMore.ElevatorDoor("Lift", new Vector3(15f, 0f, 0f));
        arrival.inputNeed.gameObject.SetActive(false);
        GameHost.Frames(2);

        GameHost.Press("Interact");
        Assert.True(user.Statemachine.IsStateActive("Wait"));
        GameHost.Frames(150);
        Assert.Equal(15f, player.transform.position.x, 2);
        GameHost.Frames(120);
        Assert.True(user.Statemachine.IsStateActive("NormalMovement"));
        Assert.True(player.GetComponent<PlayerControllerAnimation>().GetCurrentRendererObject().activeSelf);
    }

    [Fact]
    public void JumpPlatformFlipsBetweenSolidAndPassableOnEachJump()
    {
        BootInRoom();
        JumpListenerPlatformBehaviour platform = WorldMore.JumpPlatform(new Vector3(6f, 3f, 0f), true);
        GameHost.Frames(70);
        Assert.True(platform.platformCollider.enabled);

        GameHost.Press("Jump");
        Assert.False(platform.platformCollider.enabled);
        GameHost.Frames(90);
        GameHost.Press("Jump");
        Assert.True(platform.platformCollider.enabled);
    }

    [Fact]
    public void SecretRoomPropTakesNoDamageUntilThePlayerEntersItsRoom()
    {
        GameObject player = BootInRoom();
        RoomData Room(string name, float x, int index)
        {
            GameObject go = new GameObject(name);
            RoomData room = go.AddComponent<RoomData>();
            room.area = new Rect(x, -2f, 20f, 16f);
            room.runtimeIndexInGraph = index;
            return room;
        }
        Room("Hall", -20f, 0);
        Room("Secret", 0f, 1);
        LevelLayout layout = ScriptableObject.CreateInstance<LevelLayout>();
        layout.rooms.Add(new LevelLayout.RoomInfo());
        layout.rooms.Add(new LevelLayout.RoomInfo { isSecret = true });
        DALevelManager.singleton.currentLevelLayout = layout;
        player.transform.position = new Vector3(-5f, 0f, 0f);
        GameHost.Frames(2);
        ClassicHealthManager prop = WorldMore.SecretRoomProp(new Vector3(10f, 0f, 0f), 10f).healthManager;
        GameHost.Frames(2);

        prop.ApplyDamage(4f, true);
        Assert.Equal(10f, prop.CurrentLife);
        player.transform.position = new Vector3(5f, 0f, 0f);
        GameHost.Frames(2);
        prop.ApplyDamage(4f, true);
        Assert.Equal(6f, prop.CurrentLife);
    }

    [Fact]
    public void ShortcutsUnlockedOnTheWayArePickedFromTheRadialMenuAndTravelledTo()
    {
        GameObject player = BootInRoom();
        UserControllableSimple user = player.GetComponent<UserControllableSimple>();
        ShortcutManager manager = WorldElementsMore.Shortcuts(player);
        WorldElementsMore.Shortcut("West", new Vector3(-10f, 0f, 0f));
        WorldElementsMore.Shortcut("East", new Vector3(10f, 0f, 0f));
        foreach (float x in new[] { -10f, 10f, 0f })
        {
            player.transform.position = new Vector3(x, 0f, 0f);
            GameHost.Frames(20);
        }
        Assert.Equal(new[] { "West", "East" }, manager.ShortcutList.ConvertAll(s => s.teleporterName));

        ReInput.Press(RewiredActions.OpenShortcut);
        GameHost.Frames(30);
        Assert.True(manager.IsMenuDisplayed);
        Assert.Equal("West", manager.RadialMenu.centralText.text);
        ReInput.SetAxis(RewiredActions.Vertical, -1f);
        GameHost.Frames(2);
        ReInput.SetAxis(RewiredActions.Vertical, 0f);
        Assert.Equal("East", manager.RadialMenu.centralText.text);
        GameHost.Press("Validate");
        ReInput.Release(RewiredActions.OpenShortcut);

        Assert.Equal(10f, player.transform.position.x, 2);
        Assert.True(user.Statemachine.IsStateActive("Wait"));
        Assert.False(manager.IsMenuDisplayed);
        GameHost.Frames(70);
        Assert.True(user.Statemachine.IsStateActive("NormalMovement"));
        Assert.Equal("BACK", manager.ShortcutList[2].teleporterName);
    }

    [Fact]
    public void FastDoorTakesThePlayerThroughAFadeToItsPartner()
    {
        GameObject player = BootInRoom();
        UserControllableSimple user = player.GetComponent<UserControllableSimple>();
        WorldElementsMore.FastDoor(3, new Vector3(1f, 0f, 0f));
        FastDoorBehaviour other = WorldElementsMore.FastDoor(3, new Vector3(15f, 0f, 0f));
        GameHost.Frames(2);

        GameHost.Press("Interact");
        Assert.True(user.Statemachine.IsStateActive("Wait"));
        Assert.False(other.inputListener.enabled);
        GameHost.Frames(120);
        Assert.Equal(15f, player.transform.position.x, 2);
        Assert.True(user.Statemachine.IsStateActive("NormalMovement"));
        Assert.True(other.inputListener.enabled);
    }

    [Fact]
    public void ShootTrapStrikesAtOnceWhenThePlayerEntersItsZoneAfterItsCooldown()
    {
        GameObject player = BootInRoom();
        ClassicHealthManager health = player.GetComponent<ClassicHealthManager>();
        WorldElementsMore.ShootTrap(new Vector3(10f, 0f, 0f), 5f, 1.5f);
        GameHost.Frames(100);
        float full = health.CurrentLife;

        player.transform.position = new Vector3(10f, 0f, 0f);
        GameHost.Frames(20);
        Assert.Equal(full - 5f, health.CurrentLife);
        player.transform.position = new Vector3(0f, 0f, 0f);
        GameHost.Frames(200);
        Assert.Equal(full - 5f, health.CurrentLife);
        player.transform.position = new Vector3(10f, 0f, 0f);
        GameHost.Frames(20);
        Assert.Equal(full - 10f, health.CurrentLife);
    }

    [Fact]
    public void SpikesRiseEachCooldownAndGoDownAtTheEndOfTheirAttackClip()
    {
        GameHost.Boot(StartTests.NewDataPath());
        PeriodicDamageTrigger spikes = WorldElementsMore.Spikes(Vector3.zero, 1f, 0.5f);
        Animator animator = spikes.GetComponent<Animator>();

        GameHost.Frames(34);
        Assert.True(animator.GetBool("AttackPrep"));
        Assert.False(spikes.colliderGO.activeSelf);
        GameHost.Frames(31);
        Assert.True(spikes.colliderGO.activeSelf);
        GameHost.Frames(40);
        Assert.False(spikes.colliderGO.activeSelf);
        GameHost.Frames(30);
        Assert.False(spikes.colliderGO.activeSelf);
        GameHost.Frames(25);
        Assert.True(spikes.colliderGO.activeSelf);
    }

    [Fact]
    public void EnemyEjectedIntoAWallIsCrushedOncePerEjection()
    {
        BootInRoom();
        WallCrushBehaviour crush = WorldElementsMore.CrushableEnemy(new Vector3(19f, 0f, 0f), 10f);
        ClassicHealthManager health = crush.healthManager;
        GameHost.Frames(10);
        float full = health.CurrentLife;

        crush.ejectionManager.basicEjection(Vector2.right, 10f, 0.5f, AnimationCurve.Linear(0f, 1f, 1f, 1f), 0f, 0);
        GameHost.Frames(20);
        Assert.Equal(full - 3f, health.CurrentLife);
        GameHost.Frames(60);
        Assert.Equal(full - 3f, health.CurrentLife);
    }
}
