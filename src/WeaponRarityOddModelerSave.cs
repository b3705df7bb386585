/*
 * Odds-tracking save for one weapon rarity. It stores the rarity as an int and reads its no-drop
 * list, on-drop values and random-list tag for that rarity from WeaponOddsModelerData.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WeaponRarityOddModelerSave : WeaponOddsModelerSave
{
    [SerializeField]
    public int rarity;

    public CursesList.CurseDescriptor.CurseRarity Rarity => (CursesList.CurseDescriptor.CurseRarity)rarity;

    public WeaponRarityOddModelerSave(int rarity)
    {
        this.rarity = rarity;
    }

    public override List<WeaponOddsModelerData.ModifyByNoRunDrop> GetModifyWeightOnNoDrop(WeaponOddsModelerData weaponOddsData)
    {
        return weaponOddsData.GetRarityModifyListOnNoDrop(Rarity);
    }

    public override (float oddsModifier, int runDuration) GetOnDropModifyValueAndRunDuration(WeaponOddsModelerData weaponOddsData)
    {
        return weaponOddsData.GetRarityModifyValueOnDrop(Rarity);
    }

    public override string GetVariableTagModifier(WeaponOddsModelerData weaponOddsData)
    {
        // Null when the rarity has no override, in which case no modifier is ever added for it.
        return weaponOddsData.GetOverrideByRarity(Rarity)?.randomListModifierTag;
    }
}
