using System;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// A weighted random list asset: its root group draws entries (see AndOrObjectList).
/// </summary>
public class RandomList : GameData
{
    public AndOrObjectList allAssets = new AndOrObjectList();

    /// <summary>
    /// Whether the run state (modifiers read, temporary disables) has been set up.
    /// </summary>
    [NonSerialized]
    public bool init;

    public event Action OnRandomListChanged;

    /// <summary>
    /// Sets up the run state when not yet done, or again with force.
    /// </summary>
    public void Init(bool force = false)
    {
        if (init && !force)
            return;
        allAssets.ReinitTemporaryDisable();
        RefreshRandomList();
    }

    /// <summary>
    /// Reads the modifiers again for the weights and active states of every node.
    /// </summary>
    public void RefreshRandomList()
    {
        allAssets.RefreshWithModifiers(false);
        init = true;
        OnRandomListChanged?.Invoke();
    }

    /// <summary>
    /// Reads the modifiers again for the weights only.
    /// </summary>
    public void RefreshRandomListWeight()
    {
        allAssets.RefreshWithModifiers(true);
    }

    public void RenitTemporaryDisable()
    {
        allAssets.ReinitTemporaryDisable();
    }

    /// <summary>
    /// Adds the entries drawn to result.
    /// </summary>
    public void GetAssetToSpawn(System.Random randomSeeded, List<ObjectAndWeight> result, bool temporaryDisable = false)
    {
        allAssets.Pick(randomSeeded, result, temporaryDisable);
    }

    public void GetAssetToSpawn(System.Random randomSeeded, out List<ObjectAndWeight> result, bool temporaryDisable = false)
    {
        result = new List<ObjectAndWeight>();
        allAssets.Pick(randomSeeded, result, temporaryDisable);
    }

    /// <summary>
    /// Adds the assets of the AssetAndWeight entries drawn to result; other entries give nothing.
    /// </summary>
    public void GetAssetToSpawn(System.Random randomSeeded, List<MagicAsset> result, bool temporaryDisable = false)
    {
        List<ObjectAndWeight> drawn = new List<ObjectAndWeight>();
        allAssets.Pick(randomSeeded, drawn, temporaryDisable);
        foreach (ObjectAndWeight entry in drawn)
        {
            if (entry is AssetAndWeight assetEntry && assetEntry.asset != null)
                result.Add(assetEntry.asset);
        }
    }

    /// <summary>
    /// The assets of every AssetAndWeight entry, drawn or not.
    /// </summary>
    public List<MagicAsset> GetAllAssets()
    {
        List<MagicAsset> assets = new List<MagicAsset>();
        FillAllAssets(ref assets);
        return assets;
    }

    /// <summary>
    /// Adds to assets those of every AssetAndWeight entry, drawn or not.
    /// </summary>
    public void FillAllAssets(ref List<MagicAsset> assets)
    {
        List<ObjectAndWeight> entries = new List<ObjectAndWeight>();
        allAssets.CollectEntries(entries);
        foreach (ObjectAndWeight entry in entries)
        {
            if (entry is AssetAndWeight assetEntry && assetEntry.asset != null)
                assets.Add(assetEntry.asset);
        }
    }

    public void FillAllAssetsAsGameData(ref List<ScriptableObject> allGameData)
    {
        allAssets.FillAllAssetsAsScriptable(ref allGameData);
    }
}
