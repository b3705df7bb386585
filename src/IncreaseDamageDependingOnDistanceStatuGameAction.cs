using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageDependingOnDistanceStatuGameAction : ModifyDamageStatusGameAction
{
    /// <summary>
    /// LessThan and MoreThan both include the boundary, using &lt;= and &gt;=.
    /// </summary>
    public enum DistanceType // Functions as a pseudo boolean
    {
        LessThan,
        MoreThan
    }

    /// <summary>
    /// Either we want to deal increase damage if the enemy is close or far
    /// </summary>
    public DistanceType distanceType;

    /// <summary>
    /// The distance which will be checked
    /// </summary>
    public float distance;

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
    
    private PlayerMeleeFightComponent statusOwnerFightComp;

    /// <summary>
    /// This needs a hit target. The distance is measured between the two controllers' transforms,
    /// not between collider points.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Only few datas use this variation.
        if (filterByWeapon)
        {
            statusManager.controller.TryGetSpecificBehavior(out statusOwnerFightComp);
            // If no attack is current, the filter passes.
            if (statusOwnerFightComp.currentAtks.Count > 0 && statusOwnerFightComp.currentAtks[0].weapon != weaponFlag)
                return;//Stop if the hit doesn't trigger from a valid weapon
        }
        
        if (!statusManager.LastCallingStatus.CurrentContext.hittedTarget)
            return;

        float distanceBetweenPlayerAndEnemy = Vector2.Distance(statusManager.controller.transform.position, statusManager.LastCallingStatus.CurrentContext.hittedTarget.controller.transform.position);

        // Execute function according to the variation
        switch (distanceType)
        {
            case DistanceType.LessThan:

                // For example, with distance 3 a target exactly 3 units away counts as close.
                if (distanceBetweenPlayerAndEnemy <= distance)
                {
                    if(useRatio)
                        increaseRatio = damageIncreaseRatio;
                    else
                        increaseDamage = flatDamageIncrease;
                }

                break;
            case DistanceType.MoreThan:

                if (distanceBetweenPlayerAndEnemy >= distance)
                {
                    if(useRatio)
                        increaseRatio = damageIncreaseRatio;
                    else
                        increaseDamage= flatDamageIncrease;
                }

                break;
        }

    }
}
