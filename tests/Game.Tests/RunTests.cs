using Host;
using Magic.Gameplay.GameRunEvents;
using Magic.RoomEditor;
using Steamworks;
using UnityEngine;
using Xunit;

public class RunTests
{
    [Fact]
    public void TheRunStartEventUnlocksItsAchievementOnSteamAndInTheSystemSave()
    {
        SteamUserStats.ResetAll(true);
        StartTests.StartRun();

        Assert.True(new Steamworks.Data.Achievement(RunAchievements.StartRunSteamId).State);
        Assert.True(SaveManager.GetSystemSavedData().AchievementData.achievementsActivated[RunAchievements.StartRun]);
    }

    [Fact]
    public void AnEventThatFailsItsAchievementFilterDoesNotUnlockIt()
    {
        SteamUserStats.ResetAll(true);
        SplashScreen.justLaunch = false;
        GameHost.Boot(StartTests.NewDataPath());
        GameHost.Frames(10);
        Steamworks.Data.Achievement steam = new Steamworks.Data.Achievement(RunAchievements.StartRunSteamId);

        GameRunManager.singleton.SendGameRunEvent(new DA_StartRunGameRunEvent(1, 0, true));
        Assert.False(steam.State);
        Assert.False(SaveManager.GetSystemSavedData().AchievementData.achievementsActivated.ContainsKey(RunAchievements.StartRun));

        GameRunManager.singleton.SendGameRunEvent(new DA_StartRunGameRunEvent(1, 0, false));
        Assert.True(steam.State);
    }

    [Fact]
    public void FiltersCombineAsTheirBehaviourSays()
    {
        DA_StartRunGameRunEventFilterData notEasy = ScriptableObject.CreateInstance<DA_StartRunGameRunEventFilterData>();
        notEasy.checkEasyMode = true;
        DA_StartRunGameRunEventFilterData any = ScriptableObject.CreateInstance<DA_StartRunGameRunEventFilterData>();
        var filters = new System.Collections.Generic.List<GameRunEventFilterData> { notEasy, any };
        GameRunEvent easy = new DA_StartRunGameRunEvent(1, 0, true);

        Assert.False(notEasy.IsEventValid(easy));
        Assert.False(any.IsEventValid(new DA_ClearRunGameRunEvent(1, 0, false, 0f, true)));
        Assert.True(GameRunEventUtils.ValidateFilters(easy, filters, GameRunEventFilterData.EFilterBehavior.Or));
        Assert.False(GameRunEventUtils.ValidateFilters(easy, filters, GameRunEventFilterData.EFilterBehavior.AllMustValidate));
    }
}
