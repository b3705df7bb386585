using System;
using System.Collections;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// Spawns its assets at its place once they are loaded, keeps what it spawned, and tells
/// ToDoOnSpawned (each time) and ToDoOnSpawnedOnce (the first time, then forgets it).
/// Its draws are seeded by ID, so a level built again spawns the same.
/// </summary>
public class BasicObjectSpawner : MagicBehavior, IOnAwake, ILevelSaved
{
    [SpawnerCategories]
    public int category;

    public int ID;

    /// <summary>
    /// Off, the spawner's state is not kept in the level save.
    /// </summary>
    public bool saveSpawnerStatus = true;

    public List<MagicAsset> toSpawn = new List<MagicAsset>();

    public List<GameObject> SpawnedObj = new List<GameObject>();

    public Action<GameObject> ToDoOnSpawned;

    public Action<BasicObjectSpawner, GameObject> ToDoOnSpawnedOnce;

    public virtual List<MagicAsset> ToSpawn
    {
        get => toSpawn;
        set => toSpawn = value;
    }

    public virtual void OnAwake()
    {
    }

    protected virtual System.Random GetCurrentRandom(int localID)
    {
        return new System.Random(localID);
    }

    /// <summary>
    /// The assets to load before this spawner can spawn.
    /// </summary>
    public virtual List<MagicAsset> GetDynamicReferences()
    {
        return ToSpawn == null ? null : new List<MagicAsset>(ToSpawn);
    }

    public virtual IEnumerator OnPrePool()
    {
        yield break;
    }

    public bool AnyNotReady()
    {
        if (ToSpawn == null)
            return false;
        foreach (MagicAsset asset in ToSpawn)
        {
            if (asset != null && !string.IsNullOrEmpty(asset.Guid) && asset.Asset == null)
                return true;
        }
        return false;
    }

    public IEnumerator EffectiveSpawn()
    {
        List<MagicAsset> assets = ToSpawn;
        if (assets == null)
            yield break;
        while (AnyNotReady())
            yield return null;
        for (int i = 0; i < assets.Count; i++)
            Spawn(assets[i]);
    }

    public IEnumerator EffectiveSpawn(int index)
    {
        List<MagicAsset> assets = ToSpawn;
        if (assets == null || index < 0 || index >= assets.Count)
            yield break;
        while (AnyNotReady())
            yield return null;
        Spawn(assets[index]);
    }

    protected GameObject Spawn(MagicAsset asset)
    {
        if (asset == null || string.IsNullOrEmpty(asset.Guid))
            return null;
        GameObject spawned = PoolManager.InstantiateAtPos(asset, transform.position, Quaternion.identity).Item1;
        if (spawned == null)
        {
            MagicDebug.DebugLogError("Spawner could not spawn " + asset, this);
            return null;
        }
        SpawnedObj.Add(spawned);
        // The spawned controller knows its spawner, as the reward drops read it back.
        MagicCustomController spawnedController = spawned.GetComponentInChildren<MagicCustomController>();
        if (spawnedController != null)
            spawnedController.Spawner = controller;
        ToDoOnSpawned?.Invoke(spawned);
        Action<BasicObjectSpawner, GameObject> once = ToDoOnSpawnedOnce;
        ToDoOnSpawnedOnce = null;
        once?.Invoke(this, spawned);
        return spawned;
    }

    public virtual SaveIdentifierHolder.GPESaveData FillSavableData()
    {
        return saveSpawnerStatus ? new SaveIdentifierHolder.GPESaveData() : null;
    }

    public virtual void ApplySavableData(SaveIdentifierHolder.GPESaveData data)
    {
    }
}
