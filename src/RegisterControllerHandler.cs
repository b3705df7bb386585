using System.Collections.Generic;
using UnityEngine;

/// <summary>Finds the enabled controllers (MagicCustomController.allControllers) around a position.</summary>
public class RegisterControllerHandler : SingletonMagic<RegisterControllerHandler>
{
    /// <summary>
    /// The controllers within radius of the position: with useBounds, those whose physic bounds
    /// come that close, else those whose position does. A new list each call.
    /// </summary>
    public List<MagicCustomController> GetAllControllerInRadius(float radius, Vector3 position, bool useBounds = true)
    {
        return GetAllControllerByTypeInRadius(null, radius, position, useBounds);
    }

    /// <summary>As GetAllControllerInRadius, only the controllers of the type (all types when type is null).</summary>
    public List<MagicCustomController> GetAllControllerByTypeInRadius(string type, float radius, Vector3 position, bool useBounds = true)
    {
        List<MagicCustomController> found = new List<MagicCustomController>();
        int index = 0;
        int version = 0;
        MagicCustomController current = null;
        while (MagicCustomController.allControllers.GetNext(ref index, ref version, ref current))
        {
            if (type != null && current.controllerType != type)
            {
                continue;
            }
            Vector2 closest = current.transform.position;
            if (useBounds && current.TryGetSpecificBehavior(out ControllerMovement movement))
            {
                Bounds bounds = movement.GetBounds();
                closest = new Vector2(Mathf.Clamp(position.x, bounds.min.x, bounds.max.x), Mathf.Clamp(position.y, bounds.min.y, bounds.max.y));
            }
            if (Vector2.Distance(closest, position) <= radius)
            {
                found.Add(current);
            }
        }
        return found;
    }
}
