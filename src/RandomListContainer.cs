using System;
using System.Collections.Generic;

/// <summary>
/// A random list asset used as a node of another list, or as a field that draws from one.
/// </summary>
[Serializable]
public class RandomListContainer : ObjectContainer
{
    public RandomList randomL;

    public override void RefreshWithModifiers(bool weightsOnly)
    {
        base.RefreshWithModifiers(weightsOnly);
        if (randomL != null)
            randomL.allAssets.RefreshWithModifiers(weightsOnly);
    }

    public override void ReinitTemporaryDisable()
    {
        base.ReinitTemporaryDisable();
        if (randomL != null)
            randomL.RenitTemporaryDisable();
    }

    public override void Pick(Random random, List<ObjectAndWeight> result, bool disablePicked)
    {
        if (CurrentActiveState && randomL != null)
            randomL.GetAssetToSpawn(random, result, disablePicked);
    }

    public override void CollectEntries(List<ObjectAndWeight> entries)
    {
        if (randomL != null)
            randomL.allAssets.CollectEntries(entries);
    }

    /// <summary>
    /// result is replaced by this draw's entries (a new list when null).
    /// </summary>
    public void GetAssetToSpawn(Random randomSeeded, ref List<ObjectAndWeight> result, bool temporaryDisable = false)
    {
        if (result == null)
            result = new List<ObjectAndWeight>();
        else
            result.Clear();
        Pick(randomSeeded, result, temporaryDisable);
    }
}
