using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The attacks that one kind of attack (normal, air, heavy...) plays in turn.
/// </summary>
[Serializable]
public class AttackSet
{
    public Attack[] allAttacks = new Attack[0];
    /// <summary>
    /// The set may only be used while the controller holds all of these flags.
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
