using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A teleporter of a level. Teleporters with the same idReference lead to each other; the
/// player arrives at arrivalPoint, or at the teleporter itself.
/// </summary>
public class GpeTeleporter : MagicBehavior, Magic.GPE.Link.ILinkedObject
{
    public string idReference;

    /// <summary>
    /// When set, the teleporter waits for this input; without one, walking into it teleports.
    /// </summary>
    public InputListener inputNeed;

    public Transform arrivalPoint;

    public List<GameAction> toDoOnTeleportOn = new List<GameAction>();

    public Vector2 ArrivalPosition => arrivalPoint ? arrivalPoint.position : transform.position;

    public new virtual void OnEnable()
    {
        base.OnEnable();
    }

    public new virtual void OnDisable()
    {
        base.OnDisable();
    }

    protected void DoTeleport()
    {
        GpeTeleporter destination = TeleporterManager.singleton ? TeleporterManager.singleton.GetTeleportDestination(this) : null;
        if (destination == null)
        {
            Magic.Helpers.MagicDebug.DebugLogError("No teleporter leads from " + idReference, this);
            return;
        }
        DoTeleportAndUnblockPlayer(destination);
    }

    /// <summary>
    /// Moves the player to tp and runs tp's arrival actions, at the end of the frame (the
    /// transition): what the caller does meanwhile, such as a shortcut's return point, still finds
    /// the player where it was.
    /// </summary>
    protected virtual void DoTeleportAndUnblockPlayer(GpeTeleporter tp)
    {
        Magic.Helpers.MagicUtility.RunAtEndOfFrame(() =>
        {
            TeleporterManager.singleton.TeleportToWithoutTransition(tp.ArrivalPosition);
            tp.ToDoOnTeleportOn();
        });
    }

    protected void ToDoOnTeleportOn()
    {
        toDoOnTeleportOn.Execute(this);
    }

    /// <summary>
    /// A teleporter neither reacts to nor sends link events, as the zip line does not.
    /// </summary>
    public virtual void ReceiveEvent(Magic.GPE.Link.MagicEvent magicEvent)
    {
    }

    public virtual Magic.GPE.Link.MagicEvent SendEvent()
    {
        return null;
    }

    public virtual void Connect(Magic.GPE.Link.ILinkedObject connectedObject)
    {
    }
}
