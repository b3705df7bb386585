using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The settings of something an attack does while it lasts (move, aim, hold a cooldown...), played
/// by the controller's behaviour of type neededBehavior.
/// </summary>
public abstract class AttackSubBehaviorData : GameData
{
    public abstract int uniqueID { get; }
    public abstract Type neededBehavior { get; }

    /// <summary>
    /// The window of the attack, in seconds from its start, where the behaviour acts; an end
    /// below zero lasts to the attack's end.
    /// </summary>
    public float startTime;
    public float endTime = -1f;

    /// <summary>
    /// The data is only used while the controller holds all of these flags.
    /// </summary>
    public List<Flag> neededFlags = new List<Flag>();

    public bool CanBeChoosed(List<Flag> activeFlags)
    {
        for (int i = 0; i < neededFlags.Count; i++)
        {
            if (neededFlags[i] != null && (activeFlags == null || !activeFlags.Contains(neededFlags[i])))
                return false;
        }
        return true;
    }
}
