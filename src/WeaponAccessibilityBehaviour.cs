/*
 * Keeps one runtime GlobalDataModifier per weapon slot, each holding a single random-list modifier
 * whose tag filter follows the slot's weapon and whose new active state is false. Awake creates
 * WeaponsCount modifiers once, OnChangeWeapon retags a slot's modifier and re-registers it with
 * the GlobalDataModifierManager, and OnDestroy removes them all. Subclasses supply the slot count,
 * the tag for a weapon and the modifier name suffixes.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using System.Collections.Generic;
using UnityEngine;

public abstract class WeaponAccessibilityBehaviour : MagicBehavior
{
    protected List<GlobalDataModifier> currentModifiers = new List<GlobalDataModifier>();

    private bool init = false;
    public abstract int WeaponsCount { get; }

    protected abstract string GetAssociatedTag(Flag weapon);
    protected abstract string GetSuffixModifierName(int modifierPlaceInList);

    public virtual void Awake()
    {
        // The guard stops a second set of modifiers being created when OnChangeWeapon has already
        // run Awake.
        if(init)
        {
            return;
        }

        // instanciate modifiers
        for (int i = 0; i < WeaponsCount; i++)  
        {
            InstantiateWeaponModifier(GetSuffixModifierName(i));
        }

        init = true;
    }
    public void OnDestroy()
    {
        for (int i = 0; i < currentModifiers.Count; i++)
        {
            SingletonMagic<GlobalDataModifierManager>.singleton?.RemoveModifier(currentModifiers[i]);
        }

        currentModifiers.Clear();
    }

    public virtual void OnChangeWeapon(Flag weapon, int weaponIndex)
    {
        // Lets a weapon change arrive before Unity has called Awake.
        if (!init) Awake();

        // Indices beyond the created modifiers are ignored; with a WeaponsCount of 3, index 3 does
        // nothing.
        if (weaponIndex >= currentModifiers.Count)
        {
            return;
        }

        var mod = currentModifiers[weaponIndex];
        // The modifier is removed before its tag changes and added back afterwards, so the manager
        // registers it with the new tag.
        SingletonMagic<GlobalDataModifierManager>.singleton?.RemoveModifier(mod);

        string tag = GetAssociatedTag(weapon);

        mod.randomListModifiers[0].randomListTagFilter[0] = tag;
        SingletonMagic<GlobalDataModifierManager>.singleton?.AddModifier(mod);
    }

    protected virtual void InstantiateWeaponModifier(string modifierNameSuffix)
    {
        GlobalDataModifier modifier = ScriptableObject.CreateInstance<GlobalDataModifier>();

        GlobalDataModifier.RandomListModifier randomListModifier = new GlobalDataModifier.RandomListModifier();
        randomListModifier.changeActiveState = true;
        randomListModifier.newActiveState = new GlobalDataModifier.BoolVariableOperation();
        randomListModifier.newActiveState.boolValue = false;
        // The single filter entry exists so OnChangeWeapon can overwrite index 0.
        randomListModifier.randomListTagFilter.Add("");

        modifier.modifiers = new List<GlobalDataModifier.VariableModifier>();
        modifier.randomListModifiers = new List<GlobalDataModifier.RandomListModifier>(1);
        modifier.randomListModifiers.Add(randomListModifier);

        // Marked as a runtime temporary and named with the slot's suffix, such as the suffix
        // returned for slot 0.
        modifier.isRuntimeTemporary = true;
        modifier.name = "TEMP_WeaponAccessibility" + modifierNameSuffix;

        currentModifiers.Add(modifier);
    }

    protected override void LinkAllDependencies()
    {
        
    }
}
