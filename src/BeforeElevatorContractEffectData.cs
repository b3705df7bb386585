/*
 * Picks the two effects a contract grants: one applied when it is taken and one tied to its quest.
 * SelectEffects handles each one on its own, either copying a fixed InstantEffectData or drawing
 * from a weighted random list through FillEffectsFromRandomList. Random draws use a generator
 * seeded from the current level seed, so repeated calls within the same level pick the same
 * effects.
 */
using DefaultNamespace.General;
using Magic;
using Magic.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;

[ModuleConfiguration()]
public class BeforeElevatorContractEffectData : GameData
{
    public enum EEffectType
    {
        RANDOM_LIST,
        STATIC
    }

    [SerializeField]
    EEffectType onTakeEffectType = EEffectType.STATIC;

    /// <summary>
    /// Builds a new generator on every call, seeded with 0 when no LevelManager exists. Two calls
    /// therefore return generators with identical sequences, so the on-take and on-quest draws each
    /// start from the same state.
    /// </summary>
    protected System.Random GetRandom()
    {
        return new System.Random(LevelManager.singleton ? LevelManager.singleton.GetCurrentLevelSeed() : 0);
    }

    [SerializeField]
    RandomListContainer onTakeEffectsRandomList = new RandomListContainer();
    [SerializeField]
    InstantEffectData onTakeEffectData;
    [SerializeField]
    bool applyOnSuccess = true;
    public bool ApplyOnSuccess => applyOnSuccess;
    [Space]
    [SerializeField]
    bool applyQuestEffectsOnTake = false;
    public bool ApplyQuestEffectsOnTake => applyQuestEffectsOnTake;

    [SerializeField]
    EEffectType onQuestEffectType = EEffectType.STATIC;
    [SerializeField]
    RandomListContainer onQuestEffectsRandomList = new RandomListContainer();
    [SerializeField]
    InstantEffectData onQuestEffectData;

    /// <summary>
    /// Both parameters are ref. A STATIC type overwrites the caller's value, even with null, while
    /// a random draw that returns no candidate leaves the value as it was passed.
    /// </summary>
    public void SelectEffects(ref InstantEffectData onTakeEffects, ref InstantEffectData onSuccessEffects)
    {
        // Fill on take effect
        switch (onTakeEffectType)
        {
            case EEffectType.RANDOM_LIST:
                {
                    FillEffectsFromRandomList(ref onTakeEffects, onTakeEffectsRandomList);
                }
                break;
            case EEffectType.STATIC:
                {
                    onTakeEffects = onTakeEffectData;
                }
                break;
        }

        // Fill on success effect
        switch (onQuestEffectType)
        {
            case EEffectType.RANDOM_LIST:
                {
                    FillEffectsFromRandomList(ref onSuccessEffects, onQuestEffectsRandomList);
                }
                break;
            case EEffectType.STATIC:
                {
                    onSuccessEffects = onQuestEffectData;
                }
                break;
        }
    }

    private void FillEffectsFromRandomList(ref InstantEffectData effects, RandomListContainer randomListContainer)
    {
        List<ObjectAndWeight> elementsToSpawn = new List<ObjectAndWeight>();
        System.Random random = GetRandom();
        // Fills elementsToSpawn from the weighted list using the same generator that then picks
        // the index below.
        randomListContainer.randomL.GetAssetToSpawn(random, elementsToSpawn);

        int cpt = 0;
        if (elementsToSpawn.Count > 0)
        {
            // The index comes from the same level-seeded generator as the list draw, and its upper
            // bound is exclusive, so every candidate can be chosen.
            cpt = random.Next(0, elementsToSpawn.Count);
            effects = (elementsToSpawn[cpt] as BE_ContractEffectAndWeight).item;
        }
    }
}

/// <summary>
/// Weighted entry for an effect in the random lists above; FillEffectsFromRandomList casts each
/// drawn entry to this type.
/// </summary>
[Serializable]
public class BE_ContractEffectAndWeight : GameDataAndWeight<InstantEffectData>
{
    public BE_ContractEffectAndWeight() { }
    public BE_ContractEffectAndWeight(BE_ContractEffectAndWeight toCopy) : base(toCopy) { }

    public override string EditorDescription => $"BE CONTRACT EFFECTS => {(item != null ? item.name : "<None>")}";
}
