using Host;
using Magic.StateMachine;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

public class TimelineTests
{
    [Fact]
    public void TheEndOfDemoCinematicHidesThePlayerPlaysItsAnimShowsItAgainThenItsEndScreen()
    {
        GameObject player = StartTests.BootWithPlayer();
        CinematicManager manager = WorldCinematics.EnsureCinematicManager();
        DA_CustomTimelineCinematic cinematic = TimelineCinematics.EndOfDemo("Idle", null);
        GameHost.Frame();
        GameObject renderer = player.GetComponent<ControllerAnimation>().GetCurrentRendererObject();
        GameObject endScreen = cinematic.GetComponent<Timeline_EndOfDemo>().endOfDemoUI;

        CinematicManager.StartCinematic(cinematic, manager.playerCamera.CameraComp);
        GameHost.Frames(45);
        Assert.True(CinematicManager.isInCinematic);
        Assert.False(renderer.activeSelf);
        GameHost.Frames(30);
        Assert.True(renderer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Assert.False(renderer.activeSelf);
        GameHost.Frames(60);
        Assert.True(renderer.activeSelf);
        Assert.False(endScreen.activeSelf);
        GameHost.Frames(60);
        Assert.True(endScreen.activeSelf);
        GameHost.Frames(180);
        Assert.False(CinematicManager.isInCinematic);
    }

    [Fact]
    public void TheEarlyAccessEndKillsThePlayerAsAWarSuccessAndRunsItsDeathScreenActions()
    {
        GameObject player = StartTests.StartRun();
        PersistentGameData.instance.allData.hasBeattenWarBoss = false;
        PlayableDirector director = TimelineCinematics.EndOfEarlyAccess(ScriptableObject.CreateInstance<BeatWarBossGameAction>());

        director.Play();
        GameHost.Frames(50);
        Assert.False(DA_GameRunManager.singleton.HasSucceedPartialRun);
        GameHost.Frames(20);
        Assert.True(player.GetComponent<StateMachine>().IsStateActive("Dead"));
        Assert.True(DA_GameRunManager.singleton.HasSucceedPartialRun);
        Assert.Equal(DA_GameRunManager.ERunSucceedType.WarSucceed, DA_GameRunManager.singleton.RunSucceedType);
        Assert.True(PersistentGameData.instance.allData.hasBeattenWarBoss);
    }

    [Fact]
    public void TheBackToLobbySignalLeavesTheRunForTheLobby()
    {
        StartTests.StartRun();
        Assert.NotEqual("Lobby", DeathApPlayerData.Instance.GetCurrentLevel(0));
        PlayableDirector director = TimelineCinematics.BackToLobby();

        director.Play();
        GameHost.Frames(60 * 4);
        Assert.Equal("Lobby", DeathApPlayerData.Instance.GetCurrentLevel(0));
        Assert.Equal("Room_Lobby", Object.FindObjectOfType<Magic.RoomEditor.RoomData>().gameObject.scene.name);
    }

    [Fact]
    public void TheWarBossCutsceneIsTheFirstTimeOneUntilItsActionsMarkTheBossBeatenThenTheNormalOne()
    {
        GameHost.Boot(StartTests.NewDataPath());
        PersistentGameData.instance.allData.hasBeattenWarBoss = false;
        World5BossCutsceneHelper cutscene = TimelineCinematics.World5BossCutscene(3d, 1d);

        cutscene.gameObject.SetActive(true);
        Assert.Same(cutscene.firstTimeBeatCutscene, cutscene.director.playableAsset);
        cutscene.director.Play();
        GameHost.Frames(120);
        Assert.Equal(PlayState.Playing, cutscene.director.state);
        Assert.False(PersistentGameData.instance.allData.hasBeattenWarBoss);
        GameHost.Frames(65);
        Assert.True(PersistentGameData.instance.allData.hasBeattenWarBoss);
        Assert.Equal(PlayState.Paused, cutscene.director.state);

        cutscene.gameObject.SetActive(false);
        cutscene.gameObject.SetActive(true);
        Assert.Same(cutscene.normalCutscene, cutscene.director.playableAsset);
    }

    [Fact]
    public void ALinkedTimelinePlaysOnceTheEnemiesOfItsAreaAreGone()
    {
        StartTests.BootWithPlayer();
        MagicCustomController enemy = EnemyPrefab.Build(new Vector3(10f, 0f, 0f), 0f, 10f);
        ActivateTimeline linked = TimelineCinematics.LinkedTimeline(new Vector3(10f, 1f, 0f), new Vector2(8f, 4f), 2d);
        GameHost.Frames(60);
        Assert.Equal(PlayState.Paused, linked.director.state);

        Object.Destroy(enemy.gameObject);
        GameHost.Frames(60);
        Assert.Equal(PlayState.Playing, linked.director.state);
        GameHost.Frames(150);
        Assert.Equal(PlayState.Paused, linked.director.state);
        GameHost.Frames(60);
        Assert.Equal(PlayState.Paused, linked.director.state);
    }

    [Fact]
    public void TheBossIntroDoesNotStartForADeadPlayer()
    {
        GameObject player = StartTests.BootWithPlayer();
        player.GetComponent<ClassicHealthManager>().ApplyDamage(10000f, true);
        GameHost.Frames(2);
        BossFightBehaviour arena = DeathAndBoss.BossArena(new Vector3(6f, 0f, 0f), 40f);

        GameHost.Frames(90);
        Assert.NotEqual(BossFightBehaviour.BossFightState.Intro, arena.CurrentState);
        Assert.NotEqual(BossFightBehaviour.BossFightState.Fight, arena.CurrentState);
        Assert.True(arena.doors.TrueForAll(d => d.IsDoorOpen));
    }
}
