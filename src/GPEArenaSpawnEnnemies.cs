/// <summary>
/// A spawner of an arena: it spawns the enemies the arena queues in ToSpawn, then empties the
/// queue.
/// </summary>
public class GPEArenaSpawnEnnemies : BasicObjectSpawner
{
    public void SpawnQueued()
    {
        for (int i = 0; i < ToSpawn.Count; i++)
            Spawn(ToSpawn[i]);
        ToSpawn.Clear();
    }
}
