using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The kinds of attack set, by name; an attack set group keys its sets by their index.
/// </summary>
public static class AttackSetTypeList
{
    public static readonly List<string> allTypes = new List<string> { "Normal", "Heavy", "Air", "Up", "Down", "Charge", "Anima" };

    /// <summary>
    /// The index of the named type, or -1.
    /// </summary>
    public static int GetType(string typeName)
    {
        return allTypes.IndexOf(typeName);
    }
}
