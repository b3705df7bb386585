using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using Magic.RoomEditor;
using Magic.UI;
using UnityEngine;
using Xunit;

public class RunFlowTests
{
    /// <summary>The player interacts with the first room's elevator and waits for the floor menu.</summary>
    private static ElevatorLevelSelectionUI EnterElevator()
    {
        LevelTransitionBehaviour elevator = Object.FindObjectsOfType<LevelTransitionBehaviour>().First(e => e.selectChunkUI != null);
        PlayerSpawner.GetFirstPlayer().controller.transform.position = elevator.transform.position;
        GameHost.Frames(2);
        GameHost.Press("Interact");
        GameHost.Frames(90);
        return (ElevatorLevelSelectionUI)elevator.selectChunkUI;
    }

    private static string SelectedChunk()
    {
        GameObject selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        return selected.GetComponent<ElevatorSelectionCardUI>().title.Term;
    }

    [Fact]
    public void TheElevatorTakesThePlayerThroughTheFadeToTheChunkChosenForTheNextFloor()
    {
        StartTests.StartRun();
        ElevatorLevelSelectionUI menu = EnterElevator();
        Assert.True(menu.IsDisplay);
        Assert.Equal(new[] { "Arena", "Fight", "Traps" }, menu.availableCards.Where(c => c.gameObject.activeSelf).Select(c => c.title.Term).OrderBy(t => t));

        int down = Rewired.ReInput.mapping.GetAction("UIVertical").id;
        Rewired.ReInput.SetAxis(down, -1f);
        GameHost.Frame();
        Rewired.ReInput.SetAxis(down, 0f);
        GameHost.Frame();
        string chosen = SelectedChunk();
        GameHost.Press("UIValidate");
        // The next floor is loaded once the screen has faded to black.
        for (int i = 0; i < 60 * 5 && DeathApPlayerData.Instance.GetCurrentSubLevelIndex(0) == 0; i++)
        {
            GameHost.Frame();
        }
        Assert.Equal(1f, FadeTransitionManager.singleton.fadeGroup.alpha);
        GameHost.Frames(60 * 6);

        Assert.Equal(1, DeathApPlayerData.Instance.GetCurrentSubLevelIndex(0));
        Assert.Equal(chosen, DeathApPlayerData.Instance.GetSubLevelChunkData(0).category);
        RoomData room = Object.FindObjectOfType<RoomData>();
        Assert.Equal(DALevelManager.singleton.currentLevelLayout.rooms[0].sceneName, room.gameObject.scene.name);
        Assert.True(room.Contains(PlayerSpawner.GetFirstPlayer().controller.transform.position));
        // The floor's arrival elevator has brought the player out and given the pause menu its input back.
        Assert.True(PlayerSpawner.GetFirstPlayer().Statemachine.IsStateActive("NormalMovement"));
        GameHost.Press("Pause");
        Assert.True(((PauseMenu)UIModuleManager.singleton.GetModule("PauseMenu")).IsPaused);
    }

    [Fact]
    public void AnArenaCentredOnItsStartRunsItsWavesThenGivesItsReward()
    {
        StartTests.StartRun();
        LevelChunkData arenaChunk = DALevelManager.Instance.data.levelList[0].subLevels[1].chunkList.allAssets.allAssets
            .Select(a => ((DALevelChunkManager.LevelChunkAndWeight)a).chunkData).First(c => c.category == "Arena");
        DALevelManager.Instance.LoadNextSubLevel(arenaChunk);
        GameHost.Frames(60 * 8);

        DA_GPEArenaManager arena = Object.FindObjectOfType<DA_GPEArenaManager>();
        Assert.Equal(arena.StartColliders[0].bounds.center, arena.transform.position);
        PlayerSpawner.GetFirstPlayer().controller.transform.position = arena.StartColliders[0].transform.position;
        GameHost.Frames(10);
        Assert.True(arena.IsRunning);
        Assert.True(arena.cameraFrame.activeSelf);

        foreach (int waveSize in new[] { 1, 2 })
        {
            List<ClassicHealthManager> enemies = Object.FindObjectsOfType<ClassicHealthManager>().Where(h => h.controller.controllerType == "Enemy" && h.CurrentLife > 0f).ToList();
            Assert.Equal(waveSize, enemies.Count);
            Assert.Null(Object.FindObjectOfType<DA_ArenaReward>());
            enemies.ForEach(e => e.ApplyDamage(RunRooms.EnemyLife));
            GameHost.Frames(10);
        }

        Assert.True(arena.IsCleared);
        Assert.False(arena.cameraFrame.activeSelf);
        DA_ArenaReward reward = Object.FindObjectOfType<DA_ArenaReward>();
        Assert.Equal(arena.rewardSpawnPosition.position, reward.transform.position);
    }

    [Fact]
    public void TheRichPresenceShowsTheWorldAndRunTimeAndAChunkChoiceIsCountedByAnalytics()
    {
        StartTests.StartRun();
        Discord.ActivityManager presence = (Discord.ActivityManager)typeof(DiscordManager)
            .GetField("activityManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DiscordManager.singleton);
        Assert.Equal(RunData.WorldName, presence.CurrentActivity.Value.State);

        ElevatorLevelSelectionUI menu = EnterElevator();
        string chosen = SelectedChunk();
        int sent = AnalyticsWrapper.SentEvents.Count;
        GameHost.Press("UIValidate");
        GameHost.Frames(60 * 10);

        AnalyticsWrapper.SentEvent chunkEvent = Assert.Single(AnalyticsWrapper.SentEvents.Skip(sent), e => e.eventName == "ChunkChoosed");
        Assert.Equal(chosen, chunkEvent.data[0].value);
        long now = (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
        long start = presence.CurrentActivity.Value.Timestamps.Start;
        Assert.InRange(now - start, 1, Mathf.RoundToInt(DA_GameRunManager.singleton.CurrentRunTimer) + 1);
    }

    [Fact]
    public void AChunkDrawRepeatsWithItsSeedAndAProposedLayoutLosesItsOddsForItsRuns()
    {
        GameHost.Boot(StartTests.NewDataPath());
        GameHost.Frames(2);
        DALevelManagerData.DASubLevelInfo subLevel = SubLevel("A", "B", "C", "D", "E");
        List<string> Draw(int seed) => subLevel.GetPossibleChunks(seed, new List<DALevelManagerData.MandatoryChunk>(), null).Select(c => c.name).ToList();
        Assert.Equal(Draw(7), Draw(7));
        Assert.True(Enumerable.Range(0, 20).Select(seed => string.Join(",", Draw(seed))).Distinct().Count() > 1);

        LevelChunkData chunk = RunData.Chunk("Odds", "Fight", "Room_W1_Fight");
        chunk.descriptorList = new[] { Layout(0), Layout(1) };
        ChunkOddsModeler odds = RunModelerManager.singleton.chunkOddsModeler;
        odds.chunkOddsData.concernedChunks.Add(chunk);
        odds.ApplySaveData();
        HashSet<int> Picks() => Enumerable.Range(0, 30).Select(sub => chunk.GetRandomLevelGenInfo(sub).ID).ToHashSet();
        Assert.Equal(new HashSet<int> { 0, 1 }, Picks());

        RunModelerManager.singleton.OnChunkProposed(chunk, chunk.descriptorList[0]);
        RunModelerManager.singleton.OnChunkProposed(chunk, chunk.descriptorList[0]);
        Assert.Equal(new HashSet<int> { 1 }, Picks());
        odds.OnRunEnd();
        Assert.Equal(new HashSet<int> { 1 }, Picks());
        odds.OnRunEnd();
        Assert.Equal(new HashSet<int> { 0, 1 }, Picks());
    }

    private static DALevelManagerData.DASubLevelInfo SubLevel(params string[] chunks)
    {
        RandomList list = ScriptableObject.CreateInstance<RandomList>();
        foreach (string chunk in chunks)
        {
            list.allAssets.allAssets.Add(new DALevelChunkManager.LevelChunkAndWeight { chunkData = RunData.Chunk(chunk, "Fight", "Room_W1_Fight") });
        }
        return new DALevelManagerData.DASubLevelInfo { chunkList = list, chunkCount = new Vector2Int(1, 3) };
    }

    private static LevelChunkData.GenDescriptorInfo Layout(int id)
    {
        return new LevelChunkData.GenDescriptorInfo { genDescriptor = RunData.Descriptor("Odds" + id, "Room_W1_Fight"), ID = id };
    }
}
