using Host;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>The run's achievements of an arena cleared, an anima charge used and the last level reached, each unlocked by play up to the store.</summary>
public class RunAchievementsPlayTests : RunPlay
{
    [Fact]
    public void ClearingAnArenaHealingWithAChargeAndLevellingToTheLastLevelAtDeathUnlockTheirAchievements()
    {
        SteamUserStats.ResetAll(true);
        StartRun();
        // Level 2 and a third of the way to 3: the run's points at death give the rest.
        Type("cheat LevelUp", "cheat LevelUp", "cheat Give100XP");

        ToFloor("Arena");
        float toStart = Object.FindObjectOfType<DA_GPEArenaManager>().StartColliders[0].transform.position.x - Player.transform.position.x;
        Type((toStart < 0f ? "-" : "") + "Horizontal " + Mathf.RoundToInt(Mathf.Abs(toStart) * 10f), "wait 60");
        Assert.False(Unlocked(RunAchievements.ClearArena));
        FightUntil(() => Unlocked(RunAchievements.ClearArena));
        Assert.True(Unlocked(RunAchievements.ClearArena));

        // The shop's vial, struck, gives a charge.
        Type("cheat GoToLevelShop", "wait 600", "-Horizontal 150", "Attack", "wait 120");
        Assert.False(Unlocked("USE_ANIMA"));
        Type("AnimaHold", "wait 10");
        Assert.True(Unlocked("USE_ANIMA"));

        Type("cheat LoadWorldBoss", "wait 700", "Horizontal 40", "wait 60", "Validate", "wait 30", "Validate", "wait 60", "Horizontal 50", "wait 900", "Cancel");
        Assert.False(Unlocked("MAX_LEVEL"));
        Type("Validate", "wait 300");
        Assert.Equal(3, PermanentUpgradesManager.singleton.GetCurrentLevel());
        Assert.True(Unlocked("MAX_LEVEL"));
    }
}
