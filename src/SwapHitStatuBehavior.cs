/*
 * Damage boost that rewards switching weapon category between melee hits. The first hit records
 * its weapon category and clears that record after timeBeforeEffectFade. A later hit with a
 * different category replaces the record and, if it passes the data's filter, adds a stack and
 * modifies that hit. Hits with the same category return false, and losing the last stack clears
 * the record.
 */
using Magic;
using Magic.Helpers;
using UnityEngine;

public class SwapHitStatuBehavior : ModifyDamageStatuBehavior
{
    public enum SwapFilterWeapon
    {
        All,
        OnlyFlag,
        OnlyCategory
    }

    public new SwapHitStatuData MyStatuData
    {
        get => base.MyStatuData as SwapHitStatuData;
        set => base.MyStatuData = value;
    }

    /// <summary>
    /// Category of the last counted hit; the empty string means no category is recorded.
    /// </summary>
    string lastDamageType = "";
    DelayableManager.DelayableData resetLastDamageTypeDeleyable;

    public SwapHitStatuBehavior(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0) : base(data, controller, manager, specificStartTime)
    {
    }

    public override bool NeedToModifyDamage(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float damageChange, ref float damageRatioChange)
    {
        var playerMelee = fightComp as PlayerMeleeFightComponent;

        // Hits that are not player melee, or that have no weapon, neither change the record nor
        // count.
        if(playerMelee == null || playerMelee.LastUsedWeapon == null)
        {
            return false;
        }

        if(lastDamageType == "")
        {
            lastDamageType = playerMelee.LastUsedWeapon.GetCategory;

            CheckCancelDelayable();

            // Only the first-hit record has a timed reset. A qualifying swap cancels this timer
            // and relies on stack expiry instead.
            resetLastDamageTypeDeleyable = MagicUtility.RunAfter(() =>
            {
                lastDamageType = "";
                resetLastDamageTypeDeleyable = null;

            }, MyStatuData.timeBeforeEffectFade);
        }
        else if(!IsSameWeaponCategory(playerMelee))
        {
            var validDamageType = false;

            switch (MyStatuData.filterWeapon)
            {
                case SwapFilterWeapon.All:
                    validDamageType = true;
                    break;
                case SwapFilterWeapon.OnlyFlag:
                    // OnlyFlag compares the weapon itself with weaponToUse, while OnlyCategory
                    // compares its category with the data's category.
                    validDamageType = playerMelee.LastUsedWeapon == MyStatuData.weaponToUse;
                    break;
                case SwapFilterWeapon.OnlyCategory:
                    validDamageType = playerMelee.LastUsedWeapon.GetCategory == MyStatuData.category;
                    break;
            }

            // The record updates even when the filter fails. With an OnlyCategory filter on bow,
            // going from sword to bow counts, but going from bow back to sword only records sword.
            lastDamageType = playerMelee.LastUsedWeapon.GetCategory;

            if (validDamageType)
            {
                CheckCancelDelayable();
                AddStack(1, MyStatuData.timeBeforeEffectFade, 0);
                return true;
            }
        }

        return false;
    }

    protected override void OnStackRemoved(StatusStackInfo stack)
    {
        base.OnStackRemoved(stack);
        CheckCancelDelayable();

        if (NbStacks == 0)
        {
            lastDamageType = "";
        }
    }

    void CheckCancelDelayable()
    {
        if (resetLastDamageTypeDeleyable != null)
        {
            MagicUtility.CancelRunAfter(resetLastDamageTypeDeleyable);
            resetLastDamageTypeDeleyable = null;
        }
    }

    bool IsSameWeaponCategory(PlayerMeleeFightComponent meleeFightComponent)
    {
        return lastDamageType != "" && lastDamageType == meleeFightComponent.LastUsedWeapon.GetCategory;
    }
}
