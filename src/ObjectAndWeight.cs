using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An entry of a weighted random list; subclasses hold what it gives.
/// </summary>
[Serializable]
public class ObjectAndWeight : ObjectContainer
{
    /// <summary>
    /// How many of it a draw gives.
    /// </summary>
    public int count = 1;

    public int CurrentCpt => count;

    public ObjectAndWeight()
    {
    }

    public ObjectAndWeight(ObjectAndWeight toCopy)
    {
        weight = toCopy.weight;
        isInactive = toCopy.isInactive;
        count = toCopy.count;
        randomListTags = new List<string>(toCopy.randomListTags ?? new List<string>());
    }

    public virtual string EditorDescription => GetType().Name;

    /// <summary>
    /// Every space-separated term appears in EditorDescription, ignoring case.
    /// </summary>
    public virtual bool IsMatch(string searchString)
    {
        foreach (string term in searchString.Split(' '))
        {
            if (EditorDescription.IndexOf(term, StringComparison.OrdinalIgnoreCase) < 0)
                return false;
        }
        return true;
    }

    public override void Pick(System.Random random, List<ObjectAndWeight> result, bool disablePicked)
    {
        if (!CurrentActiveState)
            return;
        result.Add(this);
        if (disablePicked)
            TemporaryDisable = true;
    }

    public override void CollectEntries(List<ObjectAndWeight> entries)
    {
        entries.Add(this);
    }

    /// <summary>
    /// Holds no asset here; subclasses add theirs.
    /// </summary>
    public override void FillAllAssetsAsScriptable(ref List<ScriptableObject> allGameData)
    {
    }
}
