using Host;
using Magic.Gameplay.GameRun;
using Magic.Gameplay.GameRunEvents;
using Magic.StateMachine;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using Rewired;
using UnityEngine;
using Xunit;

public class DeathAndBossTests
{
    private static void PressAction(int id)
    {
        ReInput.Press(id);
        GameHost.Frame();
        ReInput.Release(id);
        GameHost.Frame();
    }

    [Fact]
    public void TheLifeBarFollowsThePlayerWhoDiesAndTheDeathScreenCountsTheRunThenGoesBackToTheLobby()
    {
        GameObject player = StartScoredRun();
        ClassicHealthManager life = player.GetComponent<ClassicHealthManager>();
        DamageReceiver receiver = player.GetComponent<DamageReceiver>();

        DeathApprenticeLifeBarUI bar = Assert.IsType<DeathApprenticeLifeBarUI>(life.LifeBar);
        receiver.OnTouch(null, life.CurrentMaxLife / 4f, default, null, null);
        GameHost.Frames(2);
        Assert.Equal(0.75f, bar.Ratio, 3);
        receiver.OnTouch(null, life.CurrentLife + 1f, default, null, null);
        GameHost.Frames(5);
        Assert.True(player.GetComponent<StateMachine>().IsStateActive("Dead"));
        Assert.NotEqual(GameRunManager.EGameRunState.Running, DA_GameRunManager.singleton.CurrentState);

        DeathScreenUI screen = UIModuleManager.singleton.GetModule(DeathAndBoss.DeathScreenKey) as DeathScreenUI;
        GameHost.Frames(60 * 6);
        Assert.True(screen.IsDisplay);
        Assert.True(screen.continueButton.activeSelf);
        Assert.Equal("250", screen.totalPointCounter.text);
        Assert.Equal("40", screen.totalRewardCounter.text);

        PressAction(DAInputHandler.DAInputTypeToRewiredActionId(DAInput.MenuButton1));
        GameHost.Frames(60 * 3);
        Assert.Equal("Lobby", DeathApPlayerData.Instance.GetCurrentLevel(0));
        Assert.Equal("Room_Lobby", Object.FindObjectOfType<Magic.RoomEditor.RoomData>().gameObject.scene.name);
        Assert.Equal(1f, Time.timeScale);
    }

    private static DifficultyCheckEndOfGameRunChallengeData Challenge(int points)
    {
        DifficultyCheckEndOfGameRunChallengeData challenge = ScriptableObject.CreateInstance<DifficultyCheckEndOfGameRunChallengeData>();
        challenge.difficultyPoints.Add(new DifficultyCheckEndOfGameRunChallengeData.DifficultyPoints { givenPoints = points, challengeLocName = "", challengeLocDesc = "" });
        return challenge;
    }

    private static GameRunManagerData.RewardGauge Gauge(int required, int gold)
    {
        GameRunManagerData.RewardGauge gauge = new GameRunManagerData.RewardGauge { RequiredPoints = required };
        gauge.Rewards.Add(new GameRunManagerData.CollectibleReward { CollectibleType = CollectibleType.GOLD, CollectibleNumber = gold });
        return gauge;
    }

    /// <summary>A run whose end scores 250 and 0 points, with reward gauges of 100, 200 and 10 points.</summary>
    private static GameObject StartScoredRun()
    {
        return StartTests.StartRun(() =>
        {
            // An experience table without levels: no level-up popup before leaving.
            Magic.Core.PermanentUpgradeListData noLevels = ScriptableObject.CreateInstance<Magic.Core.PermanentUpgradeListData>();
            noLevels.xptoGoToNextLevelList = new System.Collections.Generic.List<int>();
            noLevels.upgradeList = new System.Collections.Generic.List<Magic.Core.PermanentUpgrade>();
            PermanentUpgradesManager.singleton.upgradeList = noLevels;
            GameRunManagerData data = DA_GameRunManager.singleton.endOfRunData;
            data.endOfRunChallenges.Add(Challenge(250));
            data.endOfRunChallenges.Add(Challenge(0));
            data.EndRunRewardGauges.Add(Gauge(100, 40));
            data.EndRunRewardGauges.Add(Gauge(200, 70));
            data.EndRunRewardGauges.Add(Gauge(10, 5));
        });
    }

    [Fact]
    public void TheRunScoreFillsTheGaugesInOrderUntilOneIsNotReachedAndSkippingShowsThatTotal()
    {
        GameObject player = StartScoredRun();
        player.GetComponent<DamageReceiver>().OnTouch(null, 10000f, default, null, null);
        DeathScreenUI screen = UIModuleManager.singleton.GetModule(DeathAndBoss.DeathScreenKey) as DeathScreenUI;
        GameHost.Frames(60 * 2);
        Assert.False(screen.continueButton.activeSelf);

        PressAction(DAInputHandler.DAInputTypeToRewiredActionId(DAInput.MenuButton2));

        Assert.Single(screen.challengesFolder.GetComponentsInChildren<DeathScreenChallengeUI>());
        Assert.Equal(250f, screen.statsPanel.CurrentRunStatistics.runScore);
        Assert.Equal("250", screen.totalPointCounter.text);
        Assert.Equal("40", screen.totalRewardCounter.text);
        Assert.True(screen.continueButton.activeSelf);
    }

    [Fact]
    public void BackInTheLobbyTheRunSummaryShowsTheRunJustLostThenTheGeneralStatistics()
    {
        StartScoredRun().GetComponent<DamageReceiver>().OnTouch(null, 10000f, default, null, null);
        GameHost.Frames(60 * 2);
        PressAction(DAInputHandler.DAInputTypeToRewiredActionId(DAInput.MenuButton2));
        PressAction(DAInputHandler.DAInputTypeToRewiredActionId(DAInput.MenuButton1));
        GameHost.Frames(60 * 3);
        RunSummaryNPC npc = Object.FindObjectOfType<RunSummaryNPC>();
        PlayerSpawner.GetFirstPlayer().controller.transform.position = npc.transform.position;
        GameHost.Frames(2);

        GameHost.Press("Interact");
        RunSummaryModuleUI summary = npc.runSummaryModuleUI;
        Assert.True(summary.IsDisplay);
        Assert.True(summary.statsPanel.IsDisplay);
        Assert.Equal("250", summary.statsPanel.attemptScore.text);
        Assert.False(summary.leftArrow.activeSelf);
        Assert.True(summary.rightArrow.activeSelf);

        GameHost.Press("Skill");
        Assert.True(summary.generalStatsPanel.IsDisplay);
        Assert.False(summary.statsPanel.IsDisplay);
        Assert.Equal("1", summary.generalStatsPanel.totalAttemps.text);
        Assert.False(summary.rightArrow.activeSelf);

        GameHost.Press("Pause");
        Assert.False(summary.IsDisplay);
        Assert.False((UIModuleManager.singleton.GetModule("PauseMenu") as PauseMenu).DisableInput);
    }

    [Fact]
    public void TheLastElevatorPlaysTheEndingItsCreditsAndItsSecondPartThenTheRunEndsWon()
    {
        GameObject player = StartTests.StartRun();
        PersistentGameData.instance.allData.hasSeenNormalEnding = false;
        LevelTransitionBehaviour elevator = Object.FindObjectOfType<LevelTransitionBehaviour>();
        elevator.endVideo = WorldCinematics.EndVideo(2f, 2f);
        elevator.NathalieFadeOutDone(false, NathalieVideoLauncher.EndingState.PART1);
        NathalieVideoLauncher video = Object.FindObjectOfType<NathalieVideoLauncher>();
        GameHost.Frames(60);
        Assert.Equal("NormalEnd1", video.videoPlayer.clip.name);
        Assert.True(video.videoPlayer.isPlaying);
        Assert.True(player.GetComponent<StateMachine>().IsStateActive("Wait"));

        GameHost.Frames(60 * 2);
        Assert.True(video.credits.IsDisplay);
        Assert.False(video.credits.cancelInput.activeSelf);

        GameHost.Frames(60 * 5);
        Assert.False(video.credits.IsDisplay);
        Assert.Equal("NormalEnd2", video.videoPlayer.clip.name);
        GameHost.Frames(60 * 3);
        Assert.True(PersistentGameData.instance.allData.hasSeenNormalEnding);
        Assert.True(DA_GameRunManager.singleton.HasSucceedRun);
        Assert.Equal(DA_GameRunManager.ERunSucceedType.NormalEnd, DA_GameRunManager.singleton.RunSucceedType);
        Assert.True(UIModuleManager.singleton.GetModule(DeathAndBoss.DeathScreenKey).IsDisplay);
    }

    /// <summary>A dummy whose attack (no damage) stuns the player; the player hits it twice in a combo.</summary>
    private static (GameObject player, float damage) TwoHitsOnADummy(GenericStatusData globalStatus)
    {
        GameObject player = StartTests.BootWithPlayer();
        MagicCustomController dummy = EnemyPrefab.Build(new Vector3(1.5f, 0f, 0f), 0f, 1000f);
        PlayerStunOnHit stun = ScriptableObject.CreateInstance<PlayerStunOnHit>();
        stun.onEffectiveHit = new GameAction[0];
        AttackSetGroup weapon = dummy.GetComponent<ComplexFightComponent>().allAttackSetGroups.allData.DefaultData;
        weapon.allAttackSetsData[AttackSetTypeList.GetType("Normal")].allAttacks[0].allData.DefaultData.singleActionsToAdd = new System.Collections.Generic.List<GameAction> { stun };
        if (globalStatus != null)
        {
            GlobalStatusManager.GlobalStatusAndFilter players = new GlobalStatusManager.GlobalStatusAndFilter { status = globalStatus };
            players.controllerTypes.Add("Player");
            GlobalStatusManager.singleton.AddNewGlobalStatus(players, null);
            Assert.Empty(dummy.GetComponent<StatusBehavior>().AllEffects);
        }
        GameHost.Press("Attack");
        GameHost.Frames(20);
        GameHost.Press("Attack");
        GameHost.Frames(20);
        return (player, 1000f - dummy.GetComponent<ClassicHealthManager>().CurrentLife);
    }

    [Fact]
    public void AGlobalSharpeningGrowsThePlayersComboHitsUntilAStunningHitLocksThePlayerAndResetsIt()
    {
        float plain = TwoHitsOnADummy(null).damage;
        SharpeningStatuData sharpening = ScriptableObject.CreateInstance<SharpeningStatuData>();
        sharpening.timeBeforeEffectFade = 20f;
        sharpening.maxStackForThisStatusHandle.defaultValue = 5;
        sharpening.updatableGameactionDuringBoost = new UpdatableGameActionGroup();
        (GameObject player, float sharpened) = TwoHitsOnADummy(sharpening);

        Assert.IsType<DA_GlobalStatusManager>(GlobalStatusManager.singleton);
        GenericStatusBehavior status = player.GetComponent<StatusBehavior>().AllEffects.Find(e => e.MyStatuData == sharpening);
        Assert.Equal(2, status.NbStacks);
        Assert.Equal(plain + 10f + 20f, sharpened);

        StateMachine machine = player.GetComponent<StateMachine>();
        for (int i = 0; i < 60 * 5 && !machine.IsStateActive("Wait"); i++)
        {
            GameHost.Frame();
        }
        Assert.True(machine.IsStateActive("Wait"));
        Assert.Equal(0, status.NbStacks);
        GameHost.Frames(65);
        Assert.True(machine.IsStateActive("NormalMovement"));
    }

    [Fact]
    public void TheBossFightClosesItsDoorsItsLifeBarFollowsTheBossAndItsDeathOpensThemAndLeavesTheReward()
    {
        GameObject player = StartTests.BootWithPlayer();
        BossFightBehaviour arena = DeathAndBoss.BossArena(new Vector3(6f, 0f, 0f), 40f);
        GameHost.Frames(5);
        Assert.True(arena.doors.TrueForAll(d => d.IsDoorOpen));

        GameHost.Frames(30);
        Assert.Equal(BossFightBehaviour.BossFightState.Intro, arena.CurrentState);
        GameHost.Frames(60);
        Assert.Equal(BossFightBehaviour.BossFightState.Fight, arena.CurrentState);
        Assert.True(arena.doors.TrueForAll(d => !d.IsDoorOpen));
        Assert.True(BossUIBehaviour.lifeBarModule.IsDisplay);

        DeathApprenticeBossLifeBar bar = BossUIBehaviour.lifeBarModule.GetComponentInChildren<DeathApprenticeBossLifeBar>();
        DamageReceiver boss = Object.FindObjectOfType<BossUIBehaviour>().GetComponent<DamageReceiver>();
        boss.OnTouch(null, 10f, default, null, null);
        GameHost.Frames(2);
        Assert.Equal(0.75f, bar.Ratio, 3);

        boss.OnTouch(null, 30f, default, null, null);
        GameHost.Frames(80);
        Assert.Equal(BossFightBehaviour.BossFightState.None, arena.CurrentState);
        Assert.True(arena.doors.TrueForAll(d => d.IsDoorOpen));
        Assert.False(BossUIBehaviour.lifeBarModule.IsDisplay);
        Assert.NotNull(Object.FindObjectOfType<DA_ArenaReward>());
        Assert.True(player.GetComponent<StateMachine>().IsStateActive("NormalMovement"));
    }
}
