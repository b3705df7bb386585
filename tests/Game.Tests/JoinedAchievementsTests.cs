using Host;
using Steamworks;
using Xunit;

/// <summary>Achievements of the list, each unlocked by play through its own event and filter, up to the store.</summary>
public class JoinedAchievementsTests : RunPlay
{
    private static bool Unlocked(string achievement)
    {
        return new Steamworks.Data.Achievement("ACH_" + achievement).State;
    }

    [Fact]
    public void BuyingTheContractAndReadingTheKeepersWordsUnlockTheirAchievements()
    {
        SteamUserStats.ResetAll(true);
        StartRun();
        Type("cheat LoadWorld Lobby", "wait 360");
        for (int i = 0; i < ContractsData.ContractPrice / EconomyScene.SoulBagValue; i++)
        {
            Type("cheat SpawnPickable " + EconomyScene.SoulBagKey);
        }
        Type("wait 420");
        LobbyTests.Walk(Lobby.ContractorX);
        Type("Interact", "wait 30");
        Assert.False(Unlocked(RunAchievements.BuyContract));
        Type("Interact", "wait 30", "UICancel", "wait 30");
        Assert.True(Unlocked(RunAchievements.BuyContract));

        Assert.False(Unlocked(RunAchievements.ReadQuinn));
        LobbyTests.Walk(Lobby.KeeperX);
        Type("Interact", "wait 30", "Validate", "wait 30", "Validate", "wait 60");
        Assert.True(Unlocked(RunAchievements.ReadQuinn));
    }

    [Fact]
    public void KillingTheMiniBossUnlocksTheThanagersAchievement()
    {
        SteamUserStats.ResetAll(true);
        StartRun();
        Type("cheat GoToLevelMiniBoss", "wait 300", "-Horizontal 50");
        for (int i = 0; i < 30 && !Unlocked(RunAchievements.KillThanagers); i++)
        {
            Type("Attack", "wait 15");
        }
        Assert.True(Unlocked(RunAchievements.KillThanagers));
        Assert.Contains(RunAchievements.Thanager, DeathApPlayerData.Instance.GetAchievementData(0).killedThanagers);
    }
}
