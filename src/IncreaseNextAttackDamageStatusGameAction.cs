using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseNextAttackDamageStatusGameAction : ModifyDamageStatusGameAction
{
    /// <summary>
    /// The statesheet will have its damages modified depending on the status stack amount
    /// </summary>
    public bool scaleWithStackAmount;

    /// <summary>
    /// Wether this statu should increase damage or ratio
    /// </summary>
    public bool useRatio;

    /// <summary>
    /// Damage increase
    /// </summary>
    public float flatDamageIncrease;

    /// <summary>
    /// State ratio
    /// </summary>
    public float damageIncreaseRatio;

    /// <summary>
    /// Verify this statu data has been used with a certain weapon
    /// </summary>
    public bool filterByWeapon;

    /// <summary>
    /// Used between two weapon (hero for now)
    /// </summary>
    public Flag weaponFlag;

    private PlayerMeleeFightComponent statusOwnerFightComp;

    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Only few datas use this variation.
        if (filterByWeapon)
        {
            statusManager.controller.TryGetSpecificBehavior(out statusOwnerFightComp);
            if (statusOwnerFightComp.currentAtks.Count > 0 && statusOwnerFightComp.currentAtks[0].weapon != weaponFlag)
                return;//Stop if the hit doesn't trigger from a valid weapon
        }

        // With scaling on, zero stacks leaves both values unchanged. Otherwise the coefficient is
        // 1.
        float coeff = scaleWithStackAmount ? statusManager.LastCallingStatus.NbStacks : 1;

        if (coeff == 0)
            return;
        
        // For example, a flat increase of 5 with 3 stacks gives 15 extra damage.
        if (useRatio)
            increaseRatio = damageIncreaseRatio * coeff;
        else
            increaseDamage = flatDamageIncrease * coeff;
    }
}
