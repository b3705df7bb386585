/*
 * Keeps a list of global data modifiers for five weapon slots. Slot 4 and every slot after it hold
 * tags for weapons that were dropped but not taken, stored in the first random list's tag filter.
 * Adding a weapon puts its tag in a free slot, creating a new modifier if needed, registers that
 * modifier with GlobalDataModifierManager and increments the counter. Removing a weapon finds the
 * first slot holding its tag, unregisters the modifier, removes the tag and decrements the
 * counter. Awake needs the base class to have filled at least five modifiers.
 */
using System;
using Magic;
using Magic.Helpers;
using UnityEngine;

public class DAWeaponAccessibilityBehaviour : WeaponAccessibilityBehaviour
{
    public GlobalDataModifier disableCape;

    public GlobalDataModifier disableSpell;

    public PlayerMeleeFightComponent playerMelee;
    
    public int currentWeaponDropButNotTooked;

    public override int WeaponsCount => 5;
    
    public override void Awake()
    {
        base.Awake();
        
        currentModifiers[4].randomListModifiers[0].randomListTagFilter.Clear();
    }

    protected override string GetAssociatedTag(Flag weapon)
    {
        var weaponInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(weapon);
        // A weapon missing from the current upgrade list yields an empty tag.
        if (weaponInfo == null) return "";
        return weaponInfo.associatedRandomListTag;
    }

    public void AddWeaponDropButNotTooked(Flag weapon)
    {
        // Next free slot is the first from 4 whose tag filter is empty; a new modifier is created when
        // no such slot exists.
        int slot = WeaponsCount - 1;
        while (slot < currentModifiers.Count && currentModifiers[slot].randomListModifiers[0].randomListTagFilter.Count > 0) slot++;
        if (slot >= currentModifiers.Count)
        {
            // currentModifiers[slot] then indexes the old Count, so this relies on
            // InstantiateWeaponModifier appending exactly one modifier.
            InstantiateWeaponModifier(GetSuffixModifierName(4));
            // A new drop slot starts with an empty tag filter, as slot 4 does in Awake.
            currentModifiers[slot].randomListModifiers[0].randomListTagFilter.Clear();
        }
        
        GlobalDataModifier wm = currentModifiers[slot];
       
        string weaponTag = GetAssociatedTag(weapon);
        wm.randomListModifiers[0].randomListTagFilter.Add(weaponTag);
        GlobalDataModifierManager.singleton?.AddModifier(wm);
        currentWeaponDropButNotTooked++;
    }

    public void RemoveWeaponDropButNotTooked(Flag weapon)
    {
        int i = 4;
        GlobalDataModifier removedModifier = null;
        var weaponTag = GetAssociatedTag(weapon);
        // The loop stops at the first modifier whose filter contains the tag. With slots 4 holding
        // "A" and 5 holding "B", removing "B" picks slot 5.
        for(;i < currentModifiers.Count && removedModifier == null; i++)
        {
            if (currentModifiers[i].randomListModifiers[0].randomListTagFilter.Contains(weaponTag))
            {
                removedModifier = currentModifiers[i];
            }
        }
        // When no slot matches, the counter and modifiers stay unchanged.
        if(removedModifier == null) { MagicDebug.DebugLogError("Can't find weapon drop but not tooked moidifier."); return; }

        GlobalDataModifierManager.singleton?.RemoveModifier(removedModifier, false);
        removedModifier.randomListModifiers[0].randomListTagFilter.Remove(weaponTag);
        currentWeaponDropButNotTooked--;
    }

    protected override string GetSuffixModifierName(int modifierPlaceInList)
    {
        switch (modifierPlaceInList)
        {
            case 0:
                return "_Scythe";
            case 1:
                return "_Weapon1";
            case 2:
                return "_Weapon2";
            case 3:
                return "_??";
            // Slot 4 and every later index share this suffix.
            default:
                return "_WeaponDropNotTooked";
        }
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        if (playerMelee == null)
        {
            playerMelee = controller.GetComponentInChildren<PlayerMeleeFightComponent>();
        }
    }
}
