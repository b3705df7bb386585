/*
 * Designer data for how weapon drop odds change: a base weight change and run duration applied on
 * drop, a list of weight changes by number of runs without a drop, and per-weapon and per-rarity
 * overrides. Each getter finds the first matching override. It takes each value from that override
 * only if the value's own override flag is set, and otherwise uses the base value.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponOddsModelerData : GameData
{
    public float baseWeightModifyValueOnDrop = 5f;
    public int baseModifyRunDuration = 2;
    
    [Space]
    public List<ModifyByNoRunDrop> modifyOnNoDropsByRunsNumber = new List<ModifyByNoRunDrop>();

    [Space]
    public List<OverrideByWeapon> overrideByWeapons = new List<OverrideByWeapon>();
    [Space]
    public List<OverrideByRarity> overrideByRarities = new List<OverrideByRarity>();

    public (float oddsModifier, int runDuration) GetWeaponModifyValueOnDrop(Flag weaponFlag)
    {
        OverrideByWeapon weaponOverrider = GetOverrideByWeapon(weaponFlag);

        // Example: an override with overrideOnDrop false, overrideRunDuration true and
        // overrideRunDurationValue 4 yields (5, 4) with the base defaults of 5 and 2.
        float oddsModif = weaponOverrider != null ? weaponOverrider.overrideOnDrop ? weaponOverrider.overrideModifyWeightValueOnDrop : baseWeightModifyValueOnDrop : baseWeightModifyValueOnDrop;
        int runDuration = weaponOverrider != null ? weaponOverrider.overrideRunDuration ? weaponOverrider.overrideRunDurationValue : baseModifyRunDuration : baseModifyRunDuration;
        return (oddsModif, runDuration);
    }

    public (float oddsModifier, int runDuration) GetRarityModifyValueOnDrop(CursesList.CurseDescriptor.CurseRarity rarity)
    {
        OverrideByRarity rarityOverrider = GetOverrideByRarity(rarity);

        float oddsModif = rarityOverrider != null ? rarityOverrider.overrideOnDrop ? rarityOverrider.overrideModifyWeightValueOnDrop : baseWeightModifyValueOnDrop : baseWeightModifyValueOnDrop;
        int runDuration = rarityOverrider != null ? rarityOverrider.overrideRunDuration ? rarityOverrider.overrideRunDurationValue : baseModifyRunDuration : baseModifyRunDuration;
        return (oddsModif, runDuration);
    }

    public List<ModifyByNoRunDrop> GetWeaponModifyListOnNoDrop(Flag weaponFlag)
    {
        OverrideByWeapon weaponOverrider = GetOverrideByWeapon(weaponFlag);
        // The override's list replaces the base list entirely rather than adding to it.
        if (weaponOverrider == null) return modifyOnNoDropsByRunsNumber;
        if (weaponOverrider.overrideModifyByNoDrop == false) return modifyOnNoDropsByRunsNumber;

        return weaponOverrider.overrideModifyByNoDropRuns;
    }

    public List<ModifyByNoRunDrop> GetRarityModifyListOnNoDrop(CursesList.CurseDescriptor.CurseRarity rarity)
    {
        OverrideByRarity rarityOverrider = GetOverrideByRarity(rarity);
        if (rarityOverrider == null) return modifyOnNoDropsByRunsNumber;
        if (rarityOverrider.overrideModifyByNoDrop == false) return modifyOnNoDropsByRunsNumber;

        return rarityOverrider.overrideModifyByNoDropRuns;
    }

    OverrideByWeapon GetOverrideByWeapon(Flag weaponFlag)
    {
        foreach (OverrideByWeapon overrideByWeapon in overrideByWeapons)
        {
            // With duplicate entries for one weapon, only the first matching entry counts.
            if (overrideByWeapon.weaponFlag == weaponFlag)
            {
                return overrideByWeapon;
            }
        }
        return null;
    }

    /// <summary>
    /// Public because the rarity save reads its tag from here and the modeler creates rarity saves
    /// only where this returns non-null.
    /// </summary>
    public OverrideByRarity GetOverrideByRarity(CursesList.CurseDescriptor.CurseRarity rarity)
    {
        foreach (OverrideByRarity overrideByRarity in overrideByRarities)
        {
            if (overrideByRarity.rarity == rarity)
            {
                return overrideByRarity;
            }
        }
        return null;
    }

    [System.Serializable]
    public class ModifyByNoRunDrop
    {
        /// <summary>
        /// Matched against the count of runs in a row without a drop; modifyWeightValue then
        /// becomes an until-drop weight change.
        /// </summary>
        public int runNumber;
        public float modifyWeightValue = 5;
    }

    [System.Serializable]
    public class Override
    {
        /// <summary>
        /// Each flag enables only its own value below, so an override can replace some values and
        /// inherit the rest from the base.
        /// </summary>
        public bool overrideOnDrop;
        public bool overrideRunDuration;
        public bool overrideModifyByNoDrop;

        public float overrideModifyWeightValueOnDrop = 5;
        public int overrideRunDurationValue = 2;
        public List<ModifyByNoRunDrop> overrideModifyByNoDropRuns = new List<ModifyByNoRunDrop>();
    }

    [System.Serializable]
    public class OverrideByWeapon : Override
    {
        public Flag weaponFlag;
    }
    [System.Serializable]
    public class OverrideByRarity : Override
    {
        public CursesList.CurseDescriptor.CurseRarity rarity;
        /// <summary>
        /// Tag of the random lists that this rarity's modifiers change; a rarity with an empty tag
        /// gets no modifiers.
        /// </summary>
        [RandomListTagsAttribute] public string randomListModifierTag;
    }
}
