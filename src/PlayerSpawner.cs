using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The players in play: a player's character registers itself when it is enabled and leaves the
/// list when it is disabled.
/// </summary>
public static class PlayerSpawner
{
    public static List<UserControllableSimple> SpawnedPlayers { get; } = new List<UserControllableSimple>();

    /// <summary>Raised when a player is registered while no other player is.</summary>
    public static event Action<UserControllableSimple> ToDoOnFirstPlayerSpawn;

    public static void RegisterPlayer(UserControllableSimple player)
    {
        SpawnedPlayers.RemoveAll(p => p == null);
        if (SpawnedPlayers.Contains(player))
        {
            return;
        }
        SpawnedPlayers.Add(player);
        if (SpawnedPlayers.Count == 1)
        {
            ToDoOnFirstPlayerSpawn?.Invoke(player);
        }
    }

    public static void UnregisterPlayer(UserControllableSimple player)
    {
        SpawnedPlayers.Remove(player);
    }

    /// <summary>The first player in play; null when there is none.</summary>
    public static UserControllableSimple GetFirstPlayer()
    {
        for (int i = 0; i < SpawnedPlayers.Count; i++)
        {
            if (SpawnedPlayers[i] != null)
            {
                return SpawnedPlayers[i];
            }
        }
        return null;
    }

    public static bool AtLeastOneSpawnedPlayer()
    {
        return GetFirstPlayer() != null;
    }

    public static bool AtLeastOneSpawnedAlivePlayer()
    {
        return SpawnedPlayers.Exists(p => p != null && (p.healthManager == null || !p.healthManager.IsDead));
    }

    /// <summary>Moves each player's object to the root, so unloading the scene of its parent does not take it along.</summary>
    public static void UnparentPlayers()
    {
        foreach (UserControllableSimple player in SpawnedPlayers)
        {
            if (player != null)
            {
                player.controller.transform.SetParent(null);
            }
        }
    }
}
