using System.Linq;
using Host;
using Magic.RoomEditor;
using Magic.UI;
using Steamworks;
using UnityEngine;
using Xunit;

public class DeathAndBossTests
{
    /// <summary>From the title, a new run; the cheat console takes it to the world's boss floor.</summary>
    internal static void RunToTheBoss(string dataPath)
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(dataPath);
        StartTests.Inputs("Jump", "UIValidate", "wait 120", "UIValidate", "wait 960", "cheat LoadWorldBoss", "wait 700");
    }

    /// <summary>A run to the boss, who kills the player once the versus screen is read; the death screen skipped and left.</summary>
    internal static void DieAtTheBoss(string dataPath)
    {
        RunToTheBoss(dataPath);
        StartTests.Inputs("Horizontal 40", "wait 60", "Validate", "wait 30", "Validate", "wait 60", "Horizontal 50", "wait 900");
        StartTests.Inputs("Cancel", "Validate", "wait 300", "Validate", "wait 180");
    }

    private static bool Unlocked(string achievement)
    {
        return new Steamworks.Data.Achievement("ACH_" + achievement).State;
    }

    [Fact]
    public void TheShopsElevatorLeadsToTheBossWhoseDefeatPlaysTheEndingAndLeadsBackToTheLobby()
    {
        SteamUserStats.ResetAll(true);
        SplashScreen.justLaunch = false;
        GameHost.Boot(StartTests.NewDataPath());
        StartTests.Inputs("Jump", "UIValidate", "wait 120", "UIValidate", "wait 960", "cheat GoToLevelShop", "wait 700");
        LobbyTests.Walk(EconomyRoom.ElevatorX);
        StartTests.Inputs("Interact", "wait 90", "UIValidate", "wait 700");
        BossFightBehaviour arena = Object.FindObjectOfType<BossFightBehaviour>();
        Assert.Equal(DeathAndBoss.BossRoom, arena.gameObject.scene.name);

        // Entering the arena starts the versus screen, which waits for its dialog to be read.
        StartTests.Inputs("Horizontal 40", "wait 60");
        Assert.Equal(BossFightBehaviour.BossFightState.Intro, arena.CurrentState);
        Assert.True(DialogManagerUI.singleton.IsDialogActive());
        StartTests.Inputs("Validate", "wait 30", "Validate", "wait 60");
        Assert.Equal(BossFightBehaviour.BossFightState.Fight, arena.CurrentState);
        Assert.True(arena.doors.TrueForAll(d => !d.IsDoorOpen));
        Assert.True(BossUIBehaviour.lifeBarModule.IsDisplay);
        Assert.True(ClassicPlayerCamera.singleton.GetCamTarget().x > PlayerSpawner.GetFirstPlayer().controller.transform.position.x + 2f);

        StartTests.Inputs("Horizontal 50");
        for (int i = 0; i < 10; i++)
        {
            StartTests.Inputs("Attack", "wait 20");
        }
        // The outro waits while the boss's last words are read.
        StartTests.Inputs("wait 120", "Validate", "wait 120");
        Assert.Equal(BossFightBehaviour.BossFightState.None, arena.CurrentState);
        Assert.True(arena.doors.TrueForAll(d => d.IsDoorOpen));
        Assert.False(BossUIBehaviour.lifeBarModule.IsDisplay);
        Assert.NotNull(Object.FindObjectOfType<DA_ArenaReward>());
        Assert.True(PersistentGameData.instance.allData.hasBeattenWarBoss);
        Assert.Contains(AnalyticsWrapper.SentEvents, e => e.eventName == "BossKilled");
        // The achievements unlock on the store and in the system save; the run, shortened by the
        // cheat, is within the fast clear's time.
        Assert.True(Unlocked(RunAchievements.StartRun) && Unlocked(RunAchievements.BeatBoss));
        Assert.True(SaveManager.GetSystemSavedData().AchievementData.achievementsActivated[RunAchievements.BeatBoss]);
        Assert.True(Unlocked(RunAchievements.QuickClear));

        // The last elevator, brought up by the outro, plays the ending, its credits and its second part.
        StartTests.Inputs("-Horizontal 30", "Interact", "wait 240");
        NathalieVideoLauncher video = Object.FindObjectOfType<NathalieVideoLauncher>();
        Assert.Equal("NormalEnd1", video.videoPlayer.clip.name);
        StartTests.Inputs("wait 120");
        Assert.True(video.credits.IsDisplay);
        StartTests.Inputs("wait 240");
        Assert.Equal("NormalEnd2", video.videoPlayer.clip.name);
        StartTests.Inputs("wait 180");
        Assert.True(DA_GameRunManager.singleton.HasSucceedRun);
        Assert.Equal(DA_GameRunManager.ERunSucceedType.NormalEnd, DA_GameRunManager.singleton.RunSucceedType);
        Assert.True(PersistentGameData.instance.allData.hasSeenNormalEnding);

        DeathScreenUI screen = UIModuleManager.singleton.GetModule(DeathAndBoss.DeathScreenKey) as DeathScreenUI;
        for (int i = 0; i < 10 && !screen.continueButton.activeSelf; i++)
        {
            StartTests.Inputs("wait 60");
        }
        StartTests.Inputs("Validate", "wait 300", "Validate", "wait 180");
        Assert.Equal("Room_Lobby", Object.FindObjectOfType<RoomData>().gameObject.scene.name);
    }

    [Fact]
    public void KilledByTheBossThePlayerSeesTheDeathScreenItsChallengesAndTheRunSummaryInTheLobby()
    {
        RunToTheBoss(StartTests.NewDataPath());
        int sent = AnalyticsWrapper.SentEvents.Count;
        StartTests.Inputs("Horizontal 40", "wait 60", "Validate", "wait 30", "Validate", "wait 60", "Horizontal 50");
        GameObject player = PlayerSpawner.GetFirstPlayer().gameObject;
        for (int i = 0; i < 20 && !player.GetComponent<ClassicHealthManager>().IsDead; i++)
        {
            StartTests.Inputs("wait 60");
        }
        Assert.True(player.GetComponent<Magic.StateMachine.StateMachine>().IsStateActive("Dead"));
        Assert.Contains(AnalyticsWrapper.SentEvents.Skip(sent), e => e.eventName == "PlayerDeath");

        // Skipping the count shows the points of the one challenge that scores and the reward reached.
        DeathScreenUI screen = UIModuleManager.singleton.GetModule(DeathAndBoss.DeathScreenKey) as DeathScreenUI;
        StartTests.Inputs("wait 120");
        Assert.True(screen.IsDisplay);
        StartTests.Inputs("Cancel");
        Assert.Single(screen.challengesFolder.GetComponentsInChildren<DeathScreenChallengeUI>());
        Assert.Equal("250", screen.totalPointCounter.text);
        Assert.Equal("40", screen.totalRewardCounter.text);
        // Leaving goes through the experience gained, level by level.
        StartTests.Inputs("Validate", "wait 300");
        Assert.True(screen.levelUpUI.IsDisplay);
        StartTests.Inputs("Validate", "wait 180");
        Assert.Equal("Room_Lobby", Object.FindObjectOfType<RoomData>().gameObject.scene.name);

        // The run summary beside the lobby's start opens on the page of the run just lost.
        LobbyTests.Walk(Lobby.RunSummaryX);
        GameHost.Input("Interact");
        RunSummaryModuleUI summary = Object.FindObjectOfType<RunSummaryNPC>().runSummaryModuleUI;
        Assert.True(summary.statsPanel.IsDisplay);
        Assert.Equal("250", summary.statsPanel.attemptScore.text);
        Assert.False(summary.leftArrow.activeSelf);
        StartTests.Inputs("Pause");
        Assert.False(summary.IsDisplay);
    }
}
