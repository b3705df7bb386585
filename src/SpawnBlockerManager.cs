/*
 * Tracks blockers that prevent the player from spawning. Any component can add a blocker object
 * and later remove it, and spawning is allowed only while none remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnBlockerManager : SingletonMagic<SpawnBlockerManager>
{
    public List<SpawnBlocker> blockerList = new List<SpawnBlocker>(5);

    /// <summary>
    /// Each call adds a new blocker, even for the same source, so each one must be removed
    /// separately.
    /// </summary>
    public SpawnBlocker AddSpawnerBlocker(MonoBehaviour source)
    {
        var newBlocker = new SpawnBlocker()
        {
            blockerSource = source
        };
        blockerList.Add(newBlocker);
        return newBlocker;
    }

    internal void RemoveBlocker(SpawnBlocker blocker)
    {
        // Null or already-removed blockers are ignored.
        if (blocker != null && blockerList.Contains(blocker))
            blockerList.Remove(blocker);
    }

    public bool CanSpawnPlayer()
    {
        return blockerList.Count == 0;
    }

    /// <summary>
    /// Drops all blockers at once, whatever their source.
    /// </summary>
    public void RenitBlocker()
    {
        blockerList.Clear();
    }

    public class SpawnBlocker
    {
        public MonoBehaviour blockerSource;
    }
}
