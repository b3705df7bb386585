using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of a weighted random list: an entry (ObjectAndWeight), a group (AndOrObjectList) or a
/// nested list (RandomListContainer). The random list modifiers of GlobalDataModifierManager whose
/// tag filter the node's tags all pass change its weight and its active state.
/// </summary>
[Serializable]
public abstract class ObjectContainer
{
    public float weight = 1;
    public bool isInactive;
    [RandomListTags]
    public List<string> randomListTags = new List<string>();

    [NonSerialized]
    private float? modifiedWeight;
    [NonSerialized]
    private bool? modifiedActive;

    /// <summary>
    /// Set on an entry once drawn so later draws skip it, until ReinitTemporaryDisable.
    /// </summary>
    public bool TemporaryDisable { get; set; }

    public float CurrentWeight => Mathf.Max(0f, modifiedWeight ?? weight);

    /// <summary>
    /// Not inactive (after the modifiers read at the last refresh) and not temporarily disabled.
    /// </summary>
    public bool CurrentActiveState => (modifiedActive ?? !isInactive) && !TemporaryDisable;

    public virtual void RefreshContainerWithCurrentModifier()
    {
        RefreshWithModifiers(false);
    }

    /// <summary>
    /// With weightsOnly, the active state read at the last full refresh is kept.
    /// </summary>
    public virtual void RefreshWithModifiers(bool weightsOnly)
    {
        float newWeight = weight;
        bool active = !isInactive;
        GlobalDataModifierManager manager = SingletonMagic<GlobalDataModifierManager>.singleton;
        if (manager != null && manager.CurrentModifiers != null)
        {
            foreach (GlobalDataModifier modifier in manager.CurrentModifiers)
            {
                if (modifier == null || modifier.randomListModifiers == null)
                    continue;
                foreach (GlobalDataModifier.RandomListModifier listModifier in modifier.randomListModifiers)
                {
                    if (!HasAllTags(listModifier.randomListTagFilter))
                        continue;
                    if (listModifier.changeWeight)
                        newWeight = ModifiableHandle.ApplyOperation(listModifier.weightChangeParameters, newWeight, weight);
                    if (listModifier.changeActiveState && listModifier.newActiveState != null)
                        active = listModifier.newActiveState.boolValue;
                }
            }
        }
        modifiedWeight = newWeight;
        if (!weightsOnly)
            modifiedActive = active;
    }

    private bool HasAllTags(List<string> filter)
    {
        if (filter == null || filter.Count == 0 || randomListTags == null)
            return false;
        foreach (string tag in filter)
        {
            if (!randomListTags.Contains(tag))
                return false;
        }
        return true;
    }

    public virtual void ReinitTemporaryDisable()
    {
        TemporaryDisable = false;
    }

    /// <summary>
    /// Adds what this node gives to result; with disablePicked, the entries drawn are temporarily
    /// disabled.
    /// </summary>
    public abstract void Pick(System.Random random, List<ObjectAndWeight> result, bool disablePicked);

    /// <summary>
    /// Adds every entry under this node, active or not.
    /// </summary>
    public abstract void CollectEntries(List<ObjectAndWeight> entries);

    /// <summary>
    /// Adds the assets (flags, data) that the entries under this node hold.
    /// </summary>
    public virtual void FillAllAssetsAsScriptable(ref List<ScriptableObject> allGameData)
    {
        List<ObjectAndWeight> entries = new List<ObjectAndWeight>();
        CollectEntries(entries);
        foreach (ObjectAndWeight entry in entries)
        {
            if (entry != this)
                entry.FillAllAssetsAsScriptable(ref allGameData);
        }
    }
}
