using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageAgainstSpecificTagStatusGameAction : ModifyDamageStatusGameAction
{
    /// <summary>
    /// The ennemies will have a buff in damage if they contains this tag in their tag's list
    /// </summary>
    [ControllerTags]
    public string tag;

    /// <summary>
    /// wether this statu should increase damage or ratio
    /// </summary>
    public bool useRatio;

    /// <summary>
    /// damage increase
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

    private PlayerMeleeFightComponent statusOwnerfightComp;

    /// <summary>
    /// This sets increaseRatio when useRatio is true, and increaseDamage otherwise. The other field
    /// is left untouched.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Only few datas use this variation.
        if (filterByWeapon)
        {
            // Only the first current attack's weapon is checked. When no attack is in progress,
            // the weapon filter lets the bonus through.
            statusManager.controller.TryGetSpecificBehavior(out statusOwnerfightComp);
            if (statusOwnerfightComp.currentAtks.Count > 0 && statusOwnerfightComp.currentAtks[0].weapon != weaponFlag)
                return;//Stop if the hit doesn't trigger from a valid weapon
        }

        //Actual effect trigger
        if (statusManager.LastCallingStatus.CurrentContext.hittedTarget && statusManager.LastCallingStatus.CurrentContext.hittedTarget.controller.controllerTags.Contains(tag))
        {
            if (useRatio) increaseRatio = damageIncreaseRatio;
            else increaseDamage = flatDamageIncrease;
        }
    }
}
