/*
 * Adds a BuyableItem reference to a weighted entry; the copy constructor carries it over and asset
 * collection reports it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A random list entry that gives a shop item.
/// </summary>
[Serializable]
public class BuyableItemAndWeight : ObjectAndWeight
{
    public BuyableItem item;

    public BuyableItemAndWeight()
    {
    }

    public BuyableItemAndWeight(ObjectAndWeight toCopy) : base(toCopy)
    {
        // Copying from an entry of another type leaves item null.
        item = (toCopy as BuyableItemAndWeight)?.item;
    }

    public override string EditorDescription => item != null ? item.name : "<None>";

    public override void FillAllAssetsAsScriptable(ref List<ScriptableObject> allGameData)
    {
        // An entry with no item adds nothing to the asset list.
        if (item != null)
            allGameData.Add(item);
    }
}
