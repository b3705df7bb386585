using System;
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// Draws flags (weapons, items) from the random list that its controller's flags select. The draw
/// is seeded with ID, so the same ID draws the same flags from the same list state.
/// </summary>
public class RandomFlagBehaviour : MonoBehaviour, IFlagable
{
    [Serializable]
    public class LootCouple : FlagDataCouple<RandomList>
    {
    }

    [Serializable]
    public class LootFlagToData : FlagToDataList<RandomList, LootCouple>
    {
    }

    public LootFlagToData lootData = new LootFlagToData();
    public int ID;

    /// <summary>
    /// While set, RandomFlags keeps its draw.
    /// </summary>
    public bool FreezeUpdate { get; set; }

    public List<Flag> RandomFlags { get; private set; } = new List<Flag>();

    public void Awake()
    {
        if (!FreezeUpdate)
        {
            RandomFlags = GetLoot(new MDSRandom(true, ID).GetSeededRandom());
        }
    }

    /// <summary>
    /// The flags of the FlagAndWeight entries drawn, the list refreshed with the current modifiers
    /// first as the other draws do; empty without a list.
    /// </summary>
    public List<Flag> GetLoot(System.Random random)
    {
        List<Flag> loot = new List<Flag>();
        RandomList list = lootData.CurrentData;
        if (list == null)
            return loot;
        list.RefreshRandomList();
        list.GetAssetToSpawn(random, out List<ObjectAndWeight> drawn);
        foreach (ObjectAndWeight entry in drawn)
        {
            if (entry is FlagAndWeight flagEntry && flagEntry.flag != null)
                loot.Add(flagEntry.flag);
        }
        return loot;
    }

    public void SetThisFlags(List<Flag> flags)
    {
        if (lootData.RefreshCurrentDataFromFlags(flags))
        {
            Awake();
        }
    }
}
