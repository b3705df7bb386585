using System.Collections.Generic;
using DefaultNamespace.General;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// An arena: when the player steps in a start collider its doors close and its waves come one
/// after the other, each shared out between the ground and flying spawners; when the last
/// wave's enemies are all dead, the reward is spawned and the doors open.
/// </summary>
public class GPEArenaManager : MagicBehavior, IOnEnable, IOnFixedUpdate
{
    public ArenaSeed arenaData;

    public int arenaIndex;

    public List<Collider2D> StartColliders = new List<Collider2D>();

    public List<BaseDoor> doors = new List<BaseDoor>();

    public List<GPEArenaSpawnEnnemies> SpawnersGround = new List<GPEArenaSpawnEnnemies>();

    public List<GPEArenaSpawnEnnemies> SpawnersFly = new List<GPEArenaSpawnEnnemies>();

    public GameObject cameraFrame;

    public Transform rewardSpawnPosition;

    public List<GameAction> onArenaStart = new List<GameAction>();

    public List<GameAction> onArenaCleared = new List<GameAction>();

    /// <summary>
    /// Index of the next wave to start; StartNextWave advances it as soon as it reads a wave.
    /// </summary>
    protected int currentWaveIndex;

    /// <summary>
    /// Filled by the spawn callback and pruned of dead enemies each running step.
    /// </summary>
    protected List<MagicCustomController> _spawnedEnemies = new List<MagicCustomController>();

    /// <summary>
    /// Reset to null at every start, so GetArenaCurrentRandom creates a fresh generator for each
    /// clear.
    /// </summary>
    private System.Random arenaRandom;

    private float startTime;

    public ArenaSeed Arena => arenaData;

    public bool IsRunning { get; private set; }

    public bool IsCleared { get; private set; }

    public float TimeToClearArena { get; private set; }

    public void OnEnableBehavior()
    {
        foreach (GPEArenaSpawnEnnemies spawner in AllSpawners())
        {
            spawner.ToDoOnSpawned -= OnEnemySpawned;
            // Removing before adding keeps a single subscription when the behavior is enabled more
            // than once.
            spawner.ToDoOnSpawned += OnEnemySpawned;
        }
        // Preloads the reward assets so they are ready when the arena is cleared.
        ResourceLoader.singleton?.LoadMany(GetArenaRewards());
    }

    public void OnFixedUpdate()
    {
        if (!IsRunning)
        {
            if (!IsCleared && PlayerInStartCollider())
                StartArena();
            return;
        }
        _spawnedEnemies.RemoveAll(IsDead);
        if (_spawnedEnemies.Count > 0)
            return;
        // Once the current wave is dead, the next one starts, or the arena ends with rewards after
        // the last one.
        if (arenaData != null && currentWaveIndex < arenaData.wavesData.Count)
            StartNextWave();
        else
            StopArena(true);
    }

    public void StartArena()
    {
        IsRunning = true;
        currentWaveIndex = 0;
        startTime = Time.time;
        arenaRandom = null;
        foreach (BaseDoor door in doors)
            door.OpenDoor(false);
        ActivateCameraFrame(true);
        onArenaStart.Execute(this);
        // An arena without waves is cleared at once and gives its rewards.
        if (arenaData == null || arenaData.wavesData.Count == 0)
            StopArena(true);
        else
            StartNextWave();
    }

    private void StartNextWave()
    {
        WavesData wave = arenaData.wavesData[currentWaveIndex];
        currentWaveIndex++;
        Share(wave.groundEnemies, SpawnersGround);
        Share(wave.flyEnemies, SpawnersFly);
        wave.onWaveStart.Execute(this);
        OnLastWaveAllActionsDone();
    }

    private static void Share(List<MagicAsset> enemies, List<GPEArenaSpawnEnnemies> spawners)
    {
        if (spawners.Count == 0)
            return;
        // Enemies are dealt out round robin: five enemies over two spawners gives the first
        // spawner enemies 0, 2 and 4 and the second 1 and 3. With no spawners, enemies of that
        // kind are dropped.
        for (int i = 0; i < enemies.Count; i++)
            spawners[i % spawners.Count].ToSpawn.Add(enemies[i]);
        foreach (GPEArenaSpawnEnnemies spawner in spawners)
            spawner.SpawnQueued();
    }

    /// <summary>
    /// Called once the wave just started (at currentWaveIndex - 1) has run its start actions.
    /// </summary>
    protected virtual void OnLastWaveAllActionsDone()
    {
    }

    public void StopArena(bool giveRewards)
    {
        // This guard makes a second call do nothing, so rewards and clear actions happen at most
        // once.
        if (!IsRunning)
            return;
        IsRunning = false;
        IsCleared = true;
        TimeToClearArena = Time.time - startTime;
        onArenaCleared.Execute(this);
        if (giveRewards)
        {
            HandleRewards();
        }
        else
        {
            // The same closing steps as HandleRewards, without the reward.
            OpenDoorsAtEnd();
            ActivateCameraFrame(false);
        }
    }

    public virtual void HandleRewards()
    {
        InstantiateMainReward();
        OpenDoorsAtEnd();
        ActivateCameraFrame(false);
    }

    public virtual GameObject InstantiateMainReward()
    {
        ArenaRewardSettings settings = ArenaRewardSettings.Instance;
        // Without a spawn point, the reward appears at the arena's own position.
        Vector3 position = rewardSpawnPosition ? rewardSpawnPosition.position : transform.position;
        GameObject reward = PoolManager.InstantiateAtPos(settings.mainRewardCollectible, position, Quaternion.identity).Item1;
        if (reward)
        {
            DamageReceiver receiver = reward.GetComponentInChildren<DamageReceiver>();
            for (int i = 0; i < settings.gameActionsWhenSpawningReward.Length; i++)
                settings.gameActionsWhenSpawningReward[i].Action(receiver ? receiver : this);
        }
        return reward;
    }

    protected virtual List<MagicAsset> GetArenaRewards()
    {
        return new List<MagicAsset> { ArenaRewardSettings.Instance.mainRewardCollectible };
    }

    protected virtual int GetFinalArenaSeedIndex()
    {
        return arenaIndex;
    }

    /// <summary>
    /// One generator per clear, seeded by the level and the arena, so each draw goes on with the
    /// same sequence.
    /// </summary>
    protected System.Random GetArenaCurrentRandom()
    {
        if (arenaRandom == null)
        {
            int levelSeed = LevelManager.singleton ? LevelManager.singleton.GetCurrentLevelSeed() : 0;
            // The seed is the level seed plus the arena index: a level seed of 1000 and index 2
            // give 1002. Without a LevelManager, the index alone is used.
            arenaRandom = new System.Random(levelSeed + GetFinalArenaSeedIndex());
        }
        return arenaRandom;
    }

    protected void OpenDoorsAtEnd()
    {
        foreach (BaseDoor door in doors)
            door.OpenDoor(true);
    }

    protected void ActivateCameraFrame(bool active)
    {
        if (cameraFrame)
            cameraFrame.SetActive(active);
    }

    private void OnEnemySpawned(GameObject spawned)
    {
        MagicCustomController enemy = spawned.GetComponentInChildren<MagicCustomController>();
        if (enemy && !_spawnedEnemies.Contains(enemy))
            _spawnedEnemies.Add(enemy);
    }

    private static bool IsDead(MagicCustomController enemy)
    {
        // An enemy that is destroyed or inactive in the hierarchy counts as dead; an active enemy
        // without a ClassicHealthManager always counts as alive.
        if (enemy == null || !enemy.gameObject.activeInHierarchy)
            return true;
        return enemy.TryGetSpecificBehavior(out ClassicHealthManager health) && health.CurrentLife <= 0f;
    }

    private bool PlayerInStartCollider()
    {
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player == null)
            return false;
        Vector3 position = player.transform.position;
        foreach (Collider2D start in StartColliders)
        {
            Bounds bounds = start.bounds;
            // Only x and y of the player's position are compared against the box; z is ignored.
            if (start && position.x >= bounds.min.x && position.x <= bounds.max.x && position.y >= bounds.min.y && position.y <= bounds.max.y)
                return true;
        }
        return false;
    }

    private IEnumerable<GPEArenaSpawnEnnemies> AllSpawners()
    {
        // Ground spawners come first, then flying ones.
        foreach (GPEArenaSpawnEnnemies spawner in SpawnersGround)
            yield return spawner;
        foreach (GPEArenaSpawnEnnemies spawner in SpawnersFly)
            yield return spawner;
    }
}
