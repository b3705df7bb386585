/*
 * Tracks the flag of the weapon the character currently holds. OnStart, and any flag change that
 * selects new data, set CurrentWeapon to that data's defaultWeapon, so such a change resets the
 * weapon to its default.
 */
using Magic;
using Magic.Gameplay;
using Magic.Helpers;
using Magic.Packages.DialogueSystem.Talks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.DialogueSystem.Talks;

public class WeaponHolder : MagicBehavior, IOnStart, IFlagable
{
    public FightComponent fightComponent;

    public Flag CurrentWeapon { get; private set; }

    [Serializable] public class Couple : FlagDataCouple<WeaponHolderData> { }
    [Serializable] public class CustomFlagToData : FlagToDataList<WeaponHolderData, Couple> { }
    public CustomFlagToData allData = new CustomFlagToData();

    protected override void LinkAllDependencies()
    {
        // Searched for only when not assigned, looking under the controller's children.
        if (fightComponent == null)
        {
            fightComponent = controller.GetComponentInChildren<FightComponent>();
        }
    }

    public void OnStart()
    {
        InitInventory();
    }

    private void InitInventory()
    {
        CurrentWeapon = allData.CurrentData.defaultWeapon;
    }

    private void OnWeaponChanged(Flag newWeapon)
    {
        CurrentWeapon = newWeapon;
    }

    public void SelectNextWeapon()
    {
    }

    public void SelectPreviousWeapon()
    {

    }

    public void SetThisFlags(List<Flag> flags)
    {
        // Resets the weapon only when RefreshCurrentDataFromFlags returns true.
        if (allData.RefreshCurrentDataFromFlags(flags))
        {
            InitInventory();
        }
    }
}
