/*
 * Registry that pairs fast doors by ID. For a given door it returns the first other registered
 * door with the same ID, or that door's position. Destroyed doors are pruned before each lookup.
 */
using System.Collections.Generic;
using Magic;
using MagicGenerator.Editor;
using UnityEngine;

public class FastDoorManager : SingletonNoEdit<FastDoorManager>
{
    // ------------------------------------------

    public List<FastDoorBehaviour> registeredDoors;
    /// <summary>
    /// Set and cleared by FastDoorBehaviour while a teleport is running.
    /// </summary>
    public bool usingDoor;

    // ------------------------------------------

    public bool RegisterDoor(FastDoorBehaviour door)
    {
        if (!registeredDoors.Contains(door))
        {
            registeredDoors.Add(door);
            return true;
        }

        return false;
    }

    public Vector3 GetCorrectDoorPosition(FastDoorBehaviour me)
    {
        ClearNullInList();
        
        foreach (var _T in registeredDoors)
        {
            // With more than two doors on one ID, the earliest registered match wins.
            if (_T.ID == me.ID && _T != me)
            {
                return _T.transform.position;
            }
        }

        // A sentinel value that callers detect by checking x for negative infinity.
        return Vector3.negativeInfinity;
    }

    public FastDoorBehaviour GetCorrectDoor(FastDoorBehaviour me)
    {
        ClearNullInList();
        
        foreach (var _T in registeredDoors)
        {
            if (_T.ID == me.ID && _T != me)
            {
                return _T;
            }
        }

        return null;
    }

    public void ClearNullInList()
    {
        // Unity's null comparison also removes doors that have been destroyed.
        registeredDoors.RemoveAll((beh) => beh == null);
    }
}
