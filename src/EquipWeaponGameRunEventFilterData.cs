/*
 * Matches weapon-equip events through four checks joined by short-circuit AND: the weapon flag,
 * whether the weapon was equipped before, whether it replaced another weapon, and the flag's
 * unique category. The never-equipped check reads the global player data, so its result depends on
 * that state when the call is made.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class EquipWeaponGameRunEventFilterData : GameRunEventFilterData
{
    /// <summary>
    /// BOTH ignores replacement, REPLACE needs a previous weapon with a flag, and NOT_REPLACE needs
    /// no previous weapon or one without a flag.
    /// </summary>
    public enum EReplaceBehavior {
        BOTH,
        REPLACE,
        NOT_REPLACE
    }

    public CheckFlag weaponCheck = new CheckFlag();
    public CheckUniqueFlagCategory weaponCategoryCheck = new CheckUniqueFlagCategory();
    public bool checkIfWasNeverEquipped;
    public EReplaceBehavior replaceBehavior;

    protected override Type EventType
    {
        get
        {
            return typeof(EquipWeaponGameRunEvent);
        }
    }

    public override bool IsEventValid(GameRunEvent evt)
    {

        EquipWeaponGameRunEvent equipWeaponEvt = evt as EquipWeaponGameRunEvent;
        if (equipWeaponEvt == null) return false;

        // For the category check the flag is cast with `as`, so a flag that is not a UniqueFlag
        // reaches weaponCategoryCheck as null.
        return weaponCheck.IsValid(equipWeaponEvt.equippedWeapon.weaponFlag) &&
            CheckNeverEquipped(equipWeaponEvt) &&
            CheckIfReplace(equipWeaponEvt) &&
            weaponCategoryCheck.IsValid(equipWeaponEvt.equippedWeapon.weaponFlag as UniqueFlag);
    }

    private bool CheckNeverEquipped(EquipWeaponGameRunEvent evt)
    {
        bool toReturn = true;
        if (checkIfWasNeverEquipped)
        {
            // Casts the player data singleton to DeathApPlayerData and passes only when it reports
            // the weapon as never equipped before.
            toReturn = !(PlayerData.instance as DeathApPlayerData).HasAlreadyEquippedWeapon(evt.equippedWeapon.weaponFlag);
        }
        return toReturn;
    }

    private bool CheckIfReplace(EquipWeaponGameRunEvent evt)
    {
        bool toReturn = true;
        switch (replaceBehavior)
        {
            case EReplaceBehavior.BOTH:
                toReturn = true;
                break;
            case EReplaceBehavior.NOT_REPLACE:
                toReturn = evt.lastWeapon == null || !( evt.lastWeapon.weaponFlag != null );
                break;
            case EReplaceBehavior.REPLACE:
                toReturn = evt.lastWeapon != null && evt.lastWeapon.weaponFlag != null;
                break;
            // Values outside the three defined members fail the filter.
            default:
                toReturn = false;
                break;
        }
        return toReturn;
    }

}
