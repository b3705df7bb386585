/*
 * Odds-tracking save for one specific weapon. Its three hooks look up the weapon's no-drop list
 * and on-drop values in WeaponOddsModelerData, and the weapon's random-list tag in the forge
 * upgrade list. The weapon Flag itself is not serialized: OnBeforeSave stores its savable ID and
 * OnAfterLoad resolves it back through the scriptable save database.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class SpecificWeaponOddsModelerSave : WeaponOddsModelerSave
{
    [NonSerialized]
    public Flag weaponFlag;

    [UnityEngine.SerializeField]
    private string save_weaponFlag;

    public SpecificWeaponOddsModelerSave(Flag weaponFlag)
    {
        this.weaponFlag = weaponFlag;
    }

    public override List<WeaponOddsModelerData.ModifyByNoRunDrop> GetModifyWeightOnNoDrop(WeaponOddsModelerData weaponOddsData)
    {
        return weaponOddsData.GetWeaponModifyListOnNoDrop(weaponFlag);
    }

    public override (float oddsModifier, int runDuration) GetOnDropModifyValueAndRunDuration(WeaponOddsModelerData weaponOddsData)
    {
        return weaponOddsData.GetWeaponModifyValueOnDrop(weaponFlag);
    }

    public override string GetVariableTagModifier(WeaponOddsModelerData weaponOddsData)
    {
        // The weapon must have info in the forge list, since the result is dereferenced; its tag
        // decides which random lists the modifiers change.
        return ForgeSettings.Instance.currentUpgradeList.GetWeaponInfo(weaponFlag).associatedRandomListTag;
    }

    public override void OnAfterLoad()
    {
        weaponFlag = (Flag)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(Flag), save_weaponFlag);
    }

    public override void OnBeforeSave()
    {
        save_weaponFlag = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(Flag), weaponFlag);
    }
}
