using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The teleporters in use, and the moving of the player between them.
/// </summary>
public class TeleporterManager : SingletonMagic<TeleporterManager>
{
    private readonly List<GpeTeleporter> teleporters = new List<GpeTeleporter>();

    public void AddTeleporter(GpeTeleporter teleporter)
    {
        if (!teleporters.Contains(teleporter))
            teleporters.Add(teleporter);
    }

    public void RemoveTeleporter(GpeTeleporter teleporter)
    {
        teleporters.Remove(teleporter);
    }

    public List<GpeTeleporter> GetTeleporterList()
    {
        return teleporters;
    }

    /// <summary>
    /// The first other teleporter in use with the same idReference; null when there is none.
    /// </summary>
    public GpeTeleporter GetTeleportDestination(GpeTeleporter from)
    {
        foreach (GpeTeleporter teleporter in teleporters)
        {
            if (teleporter != null && teleporter != from && teleporter.idReference == from.idReference)
                return teleporter;
        }
        return null;
    }

    public void TeleportToWithoutTransition(Vector2 pos)
    {
        DoTeleport(pos);
    }

    protected virtual void DoTeleport(Vector2 pos)
    {
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player == null)
            return;
        Transform root = player.controller ? player.controller.transform : player.transform;
        root.position = new Vector3(pos.x, pos.y, root.position.z);
    }
}
