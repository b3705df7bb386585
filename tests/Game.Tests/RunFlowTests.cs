/*
 * Follows a run through the elevator: the chunk menu, the seeded room that the chosen chunk loads,
 * the rich presence and analytics it reports, and an arena that stays shut until its waves are
 * beaten. Exceptions are watched only across the elevator trip, by a log handler added after the
 * run starts and removed once the floor has loaded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using Magic.Generator;
using Magic.RoomEditor;
using Magic.UI;
using UnityEngine;
using Xunit;

public class RunFlowTests : RunPlay
{
    [Fact]
    public void TheElevatorTakesThePlayerToTheChosenChunkWhoseRoomTheSeedDraws()
    {
        List<string> exceptions = new List<string>();
        Application.LogCallback log = (message, stack, type) =>
        {
            // Only messages logged as exceptions are kept; warnings and errors pass.
            if (type == LogType.Exception)
            {
                exceptions.Add(message);
            }
        };
        StartRun();
        Application.logMessageReceived += log;
        OpenElevator();
        // The menu is reached through the level transition whose selectChunkUI is set.
        ElevatorLevelSelectionUI menu = (ElevatorLevelSelectionUI)Object.FindObjectsOfType<LevelTransitionBehaviour>().First(e => e.selectChunkUI != null).selectChunkUI;
        Assert.True(menu.IsDisplay);
        // Titles are sorted before comparing, so the cards' order on screen does not matter.
        Assert.Equal(new[] { "Arena", "Fight", "Traps" }, menu.availableCards.Where(c => c.gameObject.activeSelf).Select(c => c.title.Term).OrderBy(t => t));

        PlayerDeathApprenticeControllableController player = ToFloor("Fight");
        Application.logMessageReceived -= log;
        Assert.Equal(1, DeathApPlayerData.Instance.GetCurrentSubLevelIndex(0));
        Assert.Equal("Fight", DeathApPlayerData.Instance.GetSubLevelChunkData(0).category);
        LevelLayout layout = DALevelManager.singleton.currentLevelLayout;
        RoomData room = Object.FindObjectOfType<RoomData>();
        // Regenerating from the layout's graph and seed must name the loaded scene, which ties the
        // room to that seed.
        Assert.Equal(LevelGenerator.Instance.Generate(layout.usedGraph, layout.generationSeed).rooms[0].sceneName, room.gameObject.scene.name);
        Assert.True(room.Contains(player.transform.position));
        Assert.True(player.Statemachine.IsStateActive("NormalMovement"));
        // Other seeds draw the chunk's other room.
        IEnumerable<string> drawn = Enumerable.Range(1, 20).Select(seed => LevelGenerator.Instance.Generate(layout.usedGraph, seed).rooms[0].sceneName);
        Assert.Equal(RunData.FightRooms.OrderBy(n => n), drawn.Distinct().OrderBy(n => n));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TheRichPresenceShowsTheWorldAndRunTimeAndAChunkChoiceIsCountedByAnalytics()
    {
        long before = (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
        StartRun();
        // Reads the private activityManager field by reflection; if the field is renamed, GetField
        // returns null and the test fails.
        Discord.ActivityManager presence = (Discord.ActivityManager)typeof(DiscordManager)
            .GetField("activityManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DiscordManager.singleton);
        Assert.Equal(RunData.WorldName, presence.CurrentActivity.Value.State);

        OpenElevator();
        string chosen = SelectedCard();
        int sent = AnalyticsWrapper.SentEvents.Count;
        Type("UIValidate", "wait 600");

        // Only events sent after the count was taken are searched. Exactly one must be
        // ChunkChoosed, with the chosen card as its first data value.
        AnalyticsWrapper.SentEvent chunkEvent = Assert.Single(AnalyticsWrapper.SentEvents.Skip(sent), e => e.eventName == "ChunkChoosed");
        Assert.Equal(chosen, chunkEvent.data[0].value);
        long now = (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
        long start = presence.CurrentActivity.Value.Timestamps.Start;
        // The start is the clock at the presence's update less the run timer then; the steps since may run slower than the clock.
        Assert.InRange(now - start, 1, Mathf.RoundToInt(DA_GameRunManager.singleton.CurrentRunTimer) + (now - before) + 1);
    }

    [Fact]
    public void TheArenaShutsItsDoorsUntilItsWavesAreBeatenThenGivesItsReward()
    {
        StartRun();
        ToFloor("Arena");
        LeverDoorBehavior[] doors = Object.FindObjectsOfType<LeverDoorBehavior>();
        // The seed draws the arena's room: its start zone is on either side of the arrival.
        float toStart = Object.FindObjectOfType<DA_GPEArenaManager>().StartColliders[0].transform.position.x - Player.transform.position.x;
        // The sign of the gap picks the direction and ten times its size, rounded, is the amount;
        // a start 3.2 to the left gives -Horizontal 32.
        Type((toStart < 0f ? "-" : "") + "Horizontal " + Mathf.RoundToInt(Mathf.Abs(toStart) * 10f), "wait 60");
        Assert.All(doors, d => Assert.False(d.IsDoorOpen));
        // Fights until the first door opens; every door must then be open, and a reward must
        // exist.
        FightUntil(() => doors[0].IsDoorOpen);
        Assert.All(doors, d => Assert.True(d.IsDoorOpen));
        Assert.NotNull(Object.FindObjectOfType<DA_ArenaReward>());
    }
}
