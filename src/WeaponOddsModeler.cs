/*
 * Component that keeps one odds-tracking save per specific weapon and one per rarity that has an
 * override, and forwards run start, run end and weapon drops to them. Saves live in
 * allWeaponOddsSave and are indexed by weapon UniqueID and by rarity through AddWeaponOddsSave, so
 * the three collections stay in step only if saves are added there. On Start, and after
 * ApplySavedData replaces everything with the persisted list, missing saves are created for
 * current weapons and override rarities.
 */
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponOddsModeler : MonoBehaviour
{
    public WeaponOddsModelerData weaponOddsData;

    /// <summary>
    /// Not serialized with the component; ApplySavedData refills it from PersistentGameData's
    /// weaponOddsModelerSaves list.
    /// </summary>
    [NonSerialized] public List<WeaponOddsModelerSave> allWeaponOddsSave = new List<WeaponOddsModelerSave>();
    Dictionary<int, SpecificWeaponOddsModelerSave> weaponOddsSaveByWeapon = new Dictionary<int, SpecificWeaponOddsModelerSave>();
    Dictionary<CursesList.CurseDescriptor.CurseRarity, WeaponRarityOddModelerSave> weaponRarityOddsSaveByRarity = new Dictionary<CursesList.CurseDescriptor.CurseRarity, WeaponRarityOddModelerSave>();

    private void Start()
    {
        CreateMissingSaveInfos();
    }
    public void OnRunStart()
    {
        foreach (WeaponOddsModelerSave weaponOddSave in allWeaponOddsSave)
        {
            weaponOddSave.OnRunStart();
        }
    }

    public void OnRunEnd()
    {
        foreach (WeaponOddsModelerSave weaponOddSave in allWeaponOddsSave)
        {
            weaponOddSave.OnRunEnd(weaponOddsData);
        }
    }

    public void OnWeaponDropped(Flag weaponFlag)
    {
        // A drop updates the weapon's own save and the save for the weapon's rarity, each only
        // when it exists; a weapon missing from the forge list updates only its own save.
        if (weaponFlag == null) return;

        WeaponUpgradesList.WeaponInfo wepInfo = ForgeSettings.Instance.currentUpgradeList.GetWeaponInfo(weaponFlag);

        SpecificWeaponOddsModelerSave weaponOddsSave = GetWeaponOddsSave(weaponFlag);
        if (weaponOddsSave != null)
        {
            weaponOddsSave.OnWeaponDropped(weaponOddsData);
        }

        WeaponRarityOddModelerSave rarityOddsSave = wepInfo != null ? GetRarityOddsSave(wepInfo.rarity) : null;
        if (rarityOddsSave != null)
        {
            rarityOddsSave.OnWeaponDropped(weaponOddsData);
        }
    }

    SpecificWeaponOddsModelerSave GetWeaponOddsSave(Flag weapon)
    {
        SpecificWeaponOddsModelerSave saveElem = null;
        if (weapon != null)
            weaponOddsSaveByWeapon.TryGetValue(weapon.UniqueID, out saveElem);
        return saveElem;
    }
    WeaponRarityOddModelerSave GetRarityOddsSave(CursesList.CurseDescriptor.CurseRarity rarity)
    {
        WeaponRarityOddModelerSave saveElem;
        weaponRarityOddsSaveByRarity.TryGetValue(rarity, out saveElem);
        return saveElem;
    }

    void CreateMissingSaveInfos()
    {
        CreateMissingSpecificWeapons();
        CreateMissingRarities();
    }

    void CreateMissingSpecificWeapons()
    {
        foreach (KeyValuePair<Flag, WeaponUpgradesList.WeaponInfo> item in ForgeSettings.Instance.currentUpgradeList.weaponsUpgrades)
        {
            // Weapons in the NormalAttack category get no odds save.
            if (item.Key.GetCategory == "NormalAttack") continue;

            SpecificWeaponOddsModelerSave weaponSave = GetWeaponOddsSave(item.Key);
            if (weaponSave == null)
            {
                weaponSave = new SpecificWeaponOddsModelerSave(item.Key);
                AddWeaponOddsSave(weaponSave);
            }
        }
    }

    void CreateMissingRarities()
    {
        foreach (CursesList.CurseDescriptor.CurseRarity rarity in Enum.GetValues(typeof(CursesList.CurseDescriptor.CurseRarity)))
        {
            // Only rarities with an override entry get a save, because a rarity save takes its
            // random-list tag from that override.
            if (weaponOddsData.GetOverrideByRarity(rarity) != null &&
                weaponRarityOddsSaveByRarity.ContainsKey(rarity) == false)
            {
                WeaponRarityOddModelerSave rarityOddsSave = new WeaponRarityOddModelerSave((int)rarity);
                AddWeaponOddsSave(rarityOddsSave);
            }
        }
    }

    void AddWeaponOddsSave(WeaponOddsModelerSave weaponOddsSave)
    {
        allWeaponOddsSave.Add(weaponOddsSave);
        SpecificWeaponOddsModelerSave weaponSave = weaponOddsSave as SpecificWeaponOddsModelerSave;
        if (weaponSave != null)
        {
            // Dictionary.Add throws on a duplicate key, so callers check for an existing save for
            // the weapon or rarity before adding.
            weaponOddsSaveByWeapon.Add(weaponSave.weaponFlag.UniqueID, weaponSave);
            return;
        }

        WeaponRarityOddModelerSave raritySave = weaponOddsSave as WeaponRarityOddModelerSave;
        if (raritySave != null)
        {
            weaponRarityOddsSaveByRarity.Add((CursesList.CurseDescriptor.CurseRarity)raritySave.rarity, raritySave);
        }
    }

    public void ClearAndUnregister()
    {
        // Each save removes its live modifiers from the global manager before the collections are
        // emptied.
        foreach (WeaponOddsModelerSave weaponOddsSave in allWeaponOddsSave)
        {
            weaponOddsSave.ClearAndUnregister();
        }

        allWeaponOddsSave.Clear();
        weaponOddsSaveByWeapon.Clear();
        weaponRarityOddsSaveByRarity.Clear();
    }

    public void ApplySavedData()
    {
        // Existing saves and their modifiers are removed first, so loading does not stack
        // modifiers on top of the previous state.
        ClearAndUnregister();

        if (PersistentGameData.instance.allData.weaponOddsModelerSaves != null)
        {
            foreach (WeaponOddsModelerSave weaponOddsModelerSave in PersistentGameData.instance.allData.weaponOddsModelerSaves)
            {
                AddWeaponOddsSave(weaponOddsModelerSave);
                // Loaded modifiers carry only their serialized values; this rebuilds and registers
                // their runtime modifier objects.
                weaponOddsModelerSave.CreateAndRegisterModifiers();
            }
        }

        // Fills gaps, such as a weapon with no entry in the loaded list, with fresh saves.
        CreateMissingSaveInfos();
    }
}
