using Host;
using Rewired;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    private static PlayerDeathApprenticeControllableController StartInRoom(Vector3 position)
    {
        GameHost.Boot(StartTests.NewDataPath());
        ReInput.SetAxis(RewiredActions.Horizontal, 0f);
        ReInput.SetAxis(RewiredActions.Vertical, 0f);
        TestRoom.Build();
        GameObject go = PlayerPrefab.Spawn(position);
        GameHost.Frames(3);
        return go.GetComponent<PlayerDeathApprenticeControllableController>();
    }

    /// <summary>A target that stands still: an enemy's body, life and damage receiver.</summary>
    private static ClassicHealthManager Dummy(Vector3 position)
    {
        GameObject go = new GameObject("Dummy");
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().offset = new Vector2(0f, 0.5f);
        go.AddComponent<MagicCustomController>().controllerType = "Enemy";
        ClassicHealthManager life = go.AddComponent<ClassicHealthManager>();
        life.allData.SetDefaultData(ScriptableObject.CreateInstance<GenericHealthManagerData>());
        go.AddComponent<DamageReceiver>();
        go.SetActive(true);
        return life;
    }

    private static void Hold(int action, int frames)
    {
        ReInput.Press(action);
        GameHost.Frames(frames);
        ReInput.Release(action);
    }

    [Fact]
    public void RunsJumpsAndDashes()
    {
        PlayerDeathApprenticeControllableController player = StartInRoom(Vector3.zero);
        ReInput.SetAxis(RewiredActions.Horizontal, 1f);
        GameHost.Frames(30);
        ReInput.SetAxis(RewiredActions.Horizontal, 0f);
        Assert.InRange(player.transform.position.x, 1.5f, 3f);
        Assert.Equal(0f, player.transform.position.y, 2);

        Hold(RewiredActions.Jump, 30);
        Assert.True(player.transform.position.y > 3f);
        GameHost.Frames(120);
        Assert.Equal(0f, player.transform.position.y, 2);

        float before = player.transform.position.x;
        GameHost.Press("Skill");
        Assert.True(player.Statemachine.IsStateActive("Dash"));
        GameHost.Frames(30);
        Assert.True(player.transform.position.x > before + 4f);
        Assert.True(player.Statemachine.IsStateActive("NormalMovement"));
    }

    [Fact]
    public void ShortPressJumpsLowerThanHeldAndSecondAirJumpIsSpent()
    {
        PlayerDeathApprenticeControllableController player = StartInRoom(Vector3.zero);
        Hold(RewiredActions.Jump, 6);
        float top = 0f;
        for (int i = 0; i < 60; i++)
        {
            GameHost.Frame();
            top = Mathf.Max(top, player.transform.position.y);
        }
        Assert.InRange(top, 0.3f, 1.5f);

        Hold(RewiredActions.Jump, 10);
        GameHost.Frames(2);
        Hold(RewiredActions.Jump, 10);
        Assert.Equal(0, player.jump.AvailableJumps);
        float y = player.transform.position.y;
        GameHost.Frames(2);
        Hold(RewiredActions.Jump, 10);
        Assert.True(player.transform.position.y < y);
    }

    [Fact]
    public void DownAndCrouchFallsThroughOneWayButNotThroughFloor()
    {
        PlayerDeathApprenticeControllableController player = StartInRoom(new Vector3(-10f, 3.5f, 0f));
        Assert.True(player.groundCheck.IsGrounded);
        Assert.Equal(3.5f, player.transform.position.y, 2);

        ReInput.SetAxis(RewiredActions.Vertical, -1f);
        Hold(RewiredActions.Crouch, 5);
        GameHost.Frames(60);
        Assert.Equal(0f, player.transform.position.y, 2);

        Hold(RewiredActions.Crouch, 5);
        GameHost.Frames(30);
        ReInput.SetAxis(RewiredActions.Vertical, 0f);
        Assert.Equal(0f, player.transform.position.y, 2);
    }

    [Fact]
    public void SticksToWallWhileFallingTowardItThenWallJumpsAway()
    {
        PlayerDeathApprenticeControllableController player = StartInRoom(new Vector3(18f, 0f, 0f));
        ReInput.SetAxis(RewiredActions.Horizontal, 1f);
        Hold(RewiredActions.Jump, 25);
        GameHost.Frames(20);
        Assert.True(player.Statemachine.IsStateActive("StickOnWall"));
        float x = player.transform.position.x;

        ReInput.SetAxis(RewiredActions.Horizontal, 0f);
        Hold(RewiredActions.Jump, 10);
        Assert.True(player.Statemachine.IsStateActive("NormalMovement"));
        Assert.True(player.transform.position.x < x - 0.5f);
    }

    [Fact]
    public void AttackHitsTheEnemyInFrontNotTheOneBehind()
    {
        PlayerDeathApprenticeControllableController player = StartInRoom(Vector3.zero);
        ClassicHealthManager front = Dummy(new Vector3(1.5f, 0f, 0f));
        ClassicHealthManager behind = Dummy(new Vector3(-1.5f, 0f, 0f));

        GameHost.Press("Attack");
        Assert.True(player.playerFight.IsInAtk);
        GameHost.Frames(20);

        Assert.Equal(100f - PlayerPrefab.AttackDamages[0], front.CurrentLife);
        Assert.Equal(100f, behind.CurrentLife);
    }

    [Fact]
    public void SecondPressInTimeChainsTheComboLatePressStartsItAgain()
    {
        StartInRoom(Vector3.zero);
        ClassicHealthManager enemy = Dummy(new Vector3(1.5f, 0f, 0f));

        GameHost.Press("Attack");
        GameHost.Frames(18);
        GameHost.Press("Attack");
        GameHost.Frames(60);
        Assert.Equal(100f - PlayerPrefab.AttackDamages[0] - PlayerPrefab.AttackDamages[1], enemy.CurrentLife);

        GameHost.Frames(60);
        GameHost.Press("Attack");
        GameHost.Frames(30);
        Assert.Equal(100f - 2f * PlayerPrefab.AttackDamages[0] - PlayerPrefab.AttackDamages[1], enemy.CurrentLife);
    }

    [Fact]
    public void ConsoleCommandSetsTheSoulCounterOnlyInRange()
    {
        StartInRoom(Vector3.zero);
        SoulCounterManager souls = SoulCounterManager.singleton;

        CUDLR.Console.Run("SetSoulCounterTo 1234");
        Assert.Equal(1234, souls.save.soulCounterValue);

        CUDLR.Console.Run("SetSoulCounterTo 1000000000");
        CUDLR.Console.Run("SetSoulCounterTo -5");
        CUDLR.Console.Run("setsoulcounterto lots");
        Assert.Equal(1234, souls.save.soulCounterValue);

        CUDLR.Console.Run("NoSuchCommand");
        Assert.Equal("command not found: NoSuchCommand", CUDLR.Console.Output[CUDLR.Console.Output.Count - 1]);
    }

    [Fact]
    public void ForcedSpawnFliesInGodModeThroughWallsUntilKeypad0()
    {
        StartInRoom(Vector3.zero);
        CheatManager.ForceSpawnPlayer();
        GameHost.Frames(2);
        PlayerDeathApprenticeControllableController god = Object.FindObjectsOfType<PlayerDeathApprenticeControllableController>()[1];
        Assert.True(god.Statemachine.IsStateActive("GodMode"));
        Assert.True(god.damageReceiver.IsInvincible);

        ReInput.SetAxis(RewiredActions.Vertical, 1f);
        GameHost.Frames(30);
        ReInput.SetAxis(RewiredActions.Vertical, 0f);
        ReInput.SetAxis(RewiredActions.Horizontal, 1f);
        GameHost.Frames(240);
        ReInput.SetAxis(RewiredActions.Horizontal, 0f);
        Assert.True(god.transform.position.y > 2f);
        Assert.True(god.transform.position.x > 22f);

        Input.PressKey(KeyCode.Keypad0);
        GameHost.Frame();
        Assert.True(god.Statemachine.IsStateActive("NormalMovement"));
        Assert.False(god.damageReceiver.IsInvincible);
    }

    [Fact]
    public void HoldingUpUnderAZipLineRidesItToTheTopThenLeavesIt()
    {
        PlayerDeathApprenticeControllableController player = StartInRoom(new Vector3(5f, 0f, 0f));
        GameObject top = new GameObject("ZiplineTop");
        top.transform.position = new Vector3(5f, 9f, 0f);
        GameObject bottom = new GameObject("ZiplineBottom");
        bottom.SetActive(false);
        bottom.transform.position = new Vector3(5f, 0f, 0f);
        bottom.AddComponent<MagicCustomController>();
        GPEZipLineHandler zipline = bottom.AddComponent<GPEZipLineHandler>();
        zipline.zipLineData = ScriptableObject.CreateInstance<GPEZipLineHandlerData>();
        zipline.isStartingPoint = true;
        zipline.linkedPoint = top;
        bottom.SetActive(true);

        ReInput.SetAxis(RewiredActions.Vertical, 1f);
        GameHost.Frames(120);
        Assert.True(player.Statemachine.IsStateActive("Zipline"));
        Assert.True(player.transform.position.y > 0.5f);
        for (int i = 0; i < 120 && player.Statemachine.IsStateActive("Zipline"); i++)
        {
            GameHost.Frame();
        }
        ReInput.SetAxis(RewiredActions.Vertical, 0f);
        Assert.True(player.Statemachine.IsStateActive("NormalMovement"));
        Assert.True(player.transform.position.y > 8.5f);
    }

    [Fact]
    public void TwoPlayersFromTheRegisteredAssetEachRunTheirOwnStates()
    {
        StartInRoom(Vector3.zero);
        GameObject first = PlayerPrefab.Asset().InstantiateAtPos(new Vector3(-5f, 0f, 0f), Quaternion.identity).Item1;
        GameObject second = PlayerPrefab.Asset().InstantiateAtPos(new Vector3(5f, 0f, 0f), Quaternion.identity).Item1;
        GameHost.Frames(3);

        second.GetComponent<ClassicDashHandler>().PerformDash();
        GameHost.Frames(10);
        Assert.True(second.transform.position.x > 6f);
        Assert.Equal(-5f, first.transform.position.x, 2);
    }

    [Fact]
    public void AHookHoldsThePlayerInTheAirUntilAJumpLetsGo()
    {
        PlayerDeathApprenticeControllableController player = StartInRoom(Vector3.zero);
        Transform point = new GameObject("HookPoint").transform;
        point.position = new Vector3(2f, 6f, 0f);

        Assert.True(player.GetComponent<HookManager>().AttachHook(point));
        GameHost.Frames(60);
        Assert.True(player.Statemachine.IsStateActive("Hooked"));
        Assert.Equal(6f, player.transform.position.y, 2);

        Hold(RewiredActions.Jump, 20);
        Assert.True(player.Statemachine.IsStateActive("NormalMovement"));
        Assert.True(player.transform.position.y > 6.5f);
        GameHost.Frames(120);
        Assert.Equal(0f, player.transform.position.y, 2);
    }

    [Fact]
    public void SpellsSpendManaAnEmptyPoolCastsNothingUntilItRefills()
    {
        PlayerDeathApprenticeControllableController player = StartInRoom(Vector3.zero);
        ClassicHealthManager target = Dummy(new Vector3(1.5f, 0f, 0f));
        PlayerMeleeFightComponent fight = player.playerFight;
        Assert.True(fight.ChangeWeapon(fight.allAdditionalAtk.flagToDataCouples[0].flag, applyUpgrade: false));

        // 100, 60, then 20: a cast needs some mana, not its whole cost.
        for (int i = 0; i < 3; i++)
        {
            GameHost.Press("AttackSpecial");
            GameHost.Frames(26);
        }
        Assert.Equal(0f, fight.manaManager.CurrentMana);
        Assert.Equal(100f - 3f * PlayerPrefab.AttackDamages[2], target.CurrentLife);

        GameHost.Press("AttackSpecial");
        GameHost.Frames(26);
        Assert.False(fight.IsInAtk);
        Assert.Equal(100f - 3f * PlayerPrefab.AttackDamages[2], target.CurrentLife);

        GameHost.Frames(60 * 7);
        Assert.Equal(100f, fight.manaManager.CurrentMana);
    }
}
