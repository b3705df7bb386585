/*
 * Each physics step it queries every collider overlapping its zone's bounds and keeps the solid
 * ones whose owner passes the controller-type filter. It compares that set with the kept lists:
 * objects no longer found are dropped and reported through ExitCollidingEvent first, then new ones
 * are added and reported through StartCollidingEvent. ObjectsColliding and ObjectsCollidingCol
 * share indices, and ObjectsMovementBehaviors is rebuilt from them after every single change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the objects whose bodies overlap its trigger collider (another's trigger zone does not
/// count), a controller counting as its own game object, and tells when one comes in or goes out.
/// </summary>
public class CollidingEnumerator : MonoBehaviour
{
    /// <summary>
    /// Falls back to this object's own Collider2D in Awake when left unset.
    /// </summary>
    public Collider2D zone;
    /// <summary>
    /// The controller types it keeps; empty keeps every object.
    /// </summary>
    public List<string> controllerTypes = new List<string>();

    public Action<GameObject, Collider2D> StartCollidingEvent;
    public Action<GameObject> ExitCollidingEvent;

    public List<GameObject> ObjectsColliding { get; } = new List<GameObject>();
    /// <summary>
    /// Entry i is the collider through which ObjectsColliding[i] was first found, which is why both
    /// lists are always added to and removed from together.
    /// </summary>
    public List<Collider2D> ObjectsCollidingCol { get; } = new List<Collider2D>();
    public List<BaseControllerMovement> ObjectsMovementBehaviors { get; } = new List<BaseControllerMovement>();

    public int GetCollidingObjectCount()
    {
        return ObjectsColliding.Count;
    }

    private void Awake()
    {
        if (zone == null)
            zone = GetComponent<Collider2D>();
    }

    /// <summary>
    /// If the zone is missing or disabled nothing is found, so every kept object gets an exit event
    /// on that step.
    /// </summary>
    private void FixedUpdate()
    {
        List<GameObject> found = new List<GameObject>();
        List<Collider2D> foundCols = new List<Collider2D>();
        if (zone != null && zone.isActiveAndEnabled)
        {
            Bounds bounds = zone.bounds;
            // The query box is the zone's axis-aligned bounds at zero angle, so for a round or
            // rotated zone it also catches bodies that are inside the box but outside the shape.
            foreach (Collider2D other in Physics2D.OverlapBoxAll(bounds.center, bounds.size, 0f))
            {
                if (other == null || other == zone || other.isTrigger)
                    continue;
                MagicCustomController otherController = other.GetComponentInParent<MagicCustomController>();
                if (controllerTypes.Count > 0 && (otherController == null || !controllerTypes.Contains(otherController.controllerType)))
                    continue;
                // Several colliders of one controller collapse to one entry, keyed by the
                // controller's object and keeping the first collider met.
                GameObject obj = otherController != null ? otherController.gameObject : other.gameObject;
                if (obj == gameObject || found.Contains(obj))
                    continue;
                found.Add(obj);
                foundCols.Add(other);
            }
        }
        // Walking backwards keeps RemoveAt from skipping the entry that slides into the freed
        // index.
        for (int i = ObjectsColliding.Count - 1; i >= 0; i--)
        {
            if (!found.Contains(ObjectsColliding[i]))
            {
                GameObject obj = ObjectsColliding[i];
                ObjectsColliding.RemoveAt(i);
                ObjectsCollidingCol.RemoveAt(i);
                // The behaviors list is refreshed before the event is raised, so handlers already
                // see it without the leaving object.
                RefreshMovements();
                ExitCollidingEvent?.Invoke(obj);
            }
        }
        for (int i = 0; i < found.Count; i++)
        {
            if (!ObjectsColliding.Contains(found[i]))
            {
                ObjectsColliding.Add(found[i]);
                ObjectsCollidingCol.Add(foundCols[i]);
                RefreshMovements();
                StartCollidingEvent?.Invoke(found[i], foundCols[i]);
            }
        }
    }

    private void RefreshMovements()
    {
        ObjectsMovementBehaviors.Clear();
        foreach (GameObject obj in ObjectsColliding)
        {
            // The Unity bool check skips entries whose object has been destroyed.
            BaseControllerMovement movement = obj ? obj.GetComponentInChildren<BaseControllerMovement>() : null;
            if (movement != null)
                ObjectsMovementBehaviors.Add(movement);
        }
    }
}
