/*
 * Collects gameplay analytics. After the base Start coroutine completes, it listens for player
 * death, enemy, boss and mini-boss kills and chunk choices. Each occurrence sends one event with
 * details such as room, run timer, level or enemy name, and increments a counter in Data. When
 * analytics stop, the five counters are sent as summary events, and the listeners are removed if
 * analyticsOk is set. Every send is skipped while AnalyticsEnabled() is false and runs inside a
 * try with an empty catch, so any failure is swallowed.
 */
using Game.Levels;
using Magic;
using Magic.Helpers;
using System.Collections;
using UnityEngine;

public class DAAnalytics : CustomAnalytics
{
    /// <summary>
    /// Running counters for this component. They are read only by SendAllData and are not reset
    /// anywhere here.
    /// </summary>
    private Data data = new Data();

    public class Data
    {
        public int deathCount;
        public int enemiesKilledCount;
        public int bossKilled;
        public int miniBossKilled;
        public int totalChunkChoosed;
    }
    protected override void StopAnalytics()
    {
        // Totals are sent first, before the listeners are removed and before base.StopAnalytics
        // runs.
        SendAllData();

        if (analyticsOk)
        {
            EventManager.RemoveListener(EventManager.Event.PlayerDied, PlayerDeath);
            EventManager.RemoveListener(EventManager.Event.EnemyKilled, EnemyKilled);
            EventManager.RemoveListener(EventManager.Event.BossKilled, BossKilled);
            EventManager.RemoveListener(EventManager.Event.MiniBossKilled, MiniBossKilled);
            EventManager.RemoveListener(EventManager.Event.ChunkChoosed, LevelPartChoosed);
        }

        base.StopAnalytics();
    }

    /// <summary>
    /// Resolves a room scene name. The first spawned player's room is used if there is one. With no
    /// player, obj is tried as a MagicCustomController that has a RoomChangeDetector behaviour. If
    /// neither applies, the result is an empty string.
    /// </summary>
    string GetCurrentPlayerRoom(object obj = null)
    {
        string playerRoom = "";

        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player)
        {
            playerRoom = player.roomChange.myRoom.gameObject.scene.name;
        }
        else
        {
            MagicCustomController controller = obj as MagicCustomController;

            if (controller != null && controller != null)
            {
                RoomChangeDetector roomChangeDetector = null;

                if (controller.TryGetSpecificBehavior(out roomChangeDetector))
                {
                    playerRoom = roomChangeDetector.myRoom.gameObject.scene.name;
                }
            }
        }

        return playerRoom;
    }
    string GetCurrentlevelName()
    {
        return DALevelManager.singleton.currentLevelName;
    }
    int GetCurrentSubLevelIndex()
    {
        return DALevelManager.singleton.CurrentSubLevel;
    }

    public void PlayerDeath(object obj)
    {
        if (!AnalyticsEnabled())
            return;

        try
        {
            data.deathCount = data.deathCount + 1;

            // Only this handler passes its event argument on, so the dying controller's room is
            // used when no player exists. The kill handlers pass null and get an empty room in
            // that case.
            AnalyticsData dataRoom = new AnalyticsData("Room", GetCurrentPlayerRoom(obj));
            AnalyticsData dataTime = new AnalyticsData("Time", DA_GameRunManager.singleton.CurrentRunTimer);
            AnalyticsData dataName = new AnalyticsData("WorldName", DeathApPlayerData.Instance.GetCurrentLevel());
            AnalyticsData dataIndex = new AnalyticsData("SubLevelIndex", GetCurrentSubLevelIndex());

            AnalyticsWrapper.SendEvent("PlayerDeath", dataRoom, dataTime, dataName, dataIndex);
        }
        catch
        {

        }
    }
    public void EnemyKilled(object obj)
    {
        if (!AnalyticsEnabled())
            return;

        try
        {
            data.enemiesKilledCount = data.enemiesKilledCount + 1;

            AnalyticsData dataRoom = new AnalyticsData("Room", GetCurrentPlayerRoom(null));

            MagicCustomController controller = obj as MagicCustomController;
            // Unity's object truth test reports "NoName" for a null, destroyed or non-controller
            // argument.
            AnalyticsData dataType = new AnalyticsData("EnemyType", controller ? controller.gameObject.name : "NoName");

            AnalyticsWrapper.SendEvent("EnemyKilled", dataRoom, dataType);
        }
        catch
        {

        }
    }
    public void BossKilled(object obj)
    {
        if (!AnalyticsEnabled())
            return;

        try
        {
            data.bossKilled = data.bossKilled + 1;

            AnalyticsData dataRoom = new AnalyticsData("Room", GetCurrentPlayerRoom(null));

            MagicCustomController controller = obj as MagicCustomController;
            AnalyticsData dataType = new AnalyticsData("EnemyType", controller ? controller.gameObject.name : "NoName");

            AnalyticsWrapper.SendEvent("BossKilled", dataRoom, dataType);
        }
        catch
        {

        }
    }
    public void MiniBossKilled(object obj)
    {
        if (!AnalyticsEnabled())
            return;

        try
        {
            data.miniBossKilled = data.miniBossKilled + 1;

            AnalyticsData dataRoom = new AnalyticsData("Room", GetCurrentPlayerRoom(null));

            MagicCustomController controller = obj as MagicCustomController;
            AnalyticsData dataType = new AnalyticsData("EnemyType", controller ? controller.gameObject.name : "NoName");

            AnalyticsWrapper.SendEvent("MiniBossKilled", dataRoom, dataType);
        }
        catch
        {

        }
    }
    public void LevelPartChoosed(object obj)
    {
        if (!AnalyticsEnabled())
            return;

        try
        {
            data.totalChunkChoosed = data.totalChunkChoosed + 1;

            // The argument is read as the chunk category string. A non-string, null or empty value
            // is reported as "NoName".
            string chunkCategory = obj as string;
            AnalyticsData chunkData = new AnalyticsData("ChunkCategory", string.IsNullOrEmpty(chunkCategory) ? "NoName" : chunkCategory);

            AnalyticsWrapper.SendEvent("ChunkChoosed", chunkData);
        }
        catch
        {

        }
    }

    private void SendAllData()
    {
        if (!AnalyticsEnabled())
            return;

        try
        {
            // Each counter goes out as its own named event with a single field.
            AnalyticsData deathData = new AnalyticsData("Death", data.deathCount);
            AnalyticsWrapper.SendEvent("TotalDeathCount", deathData);

            AnalyticsData killingData = new AnalyticsData("Kills", data.enemiesKilledCount);
            AnalyticsWrapper.SendEvent("TotalEnemiesKilled", killingData);

            AnalyticsData bossData = new AnalyticsData("Boss", data.bossKilled);
            AnalyticsWrapper.SendEvent("TotalBossKilled", bossData);

            AnalyticsData minibossData = new AnalyticsData("MiniBoss", data.miniBossKilled);
            AnalyticsWrapper.SendEvent("TotalMiniBossKilled", minibossData);

            AnalyticsData roomData = new AnalyticsData("Count", data.totalChunkChoosed);
            AnalyticsWrapper.SendEvent("TotalChunkChoosed", roomData);
        }
        catch
        {

        }
    }

    /// <summary>
    /// Listeners are registered only after the base coroutine finishes, so events raised before
    /// that are neither sent nor counted.
    /// </summary>
    protected override IEnumerator Start()
    {
        yield return base.Start();

        EventManager.AddListener(EventManager.Event.PlayerDied, PlayerDeath);
        EventManager.AddListener(EventManager.Event.EnemyKilled, EnemyKilled);
        EventManager.AddListener(EventManager.Event.BossKilled, BossKilled);
        EventManager.AddListener(EventManager.Event.MiniBossKilled, MiniBossKilled);
        EventManager.AddListener(EventManager.Event.ChunkChoosed, LevelPartChoosed);
    }
}
