/*
 * Sets both a fixed damage bonus and a damage ratio from two handles read against the status
 * owner, with no conditions.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageFlatStatusGameAction : ModifyDamageStatusGameAction
{
    public HandleFloat flatDamage = new HandleFloat(0f, "flatDamage", typeof(IncreaseDamageFlatStatusGameAction));

    [Range(0f, 1f)]
    public HandleFloat ratioDamage = new HandleFloat(0f, "ratioDamage", typeof(IncreaseDamageFlatStatusGameAction));

    /// <summary>
    /// Both outputs are overwritten on every call, so the default handle values of 0 set them to 0.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        increaseDamage = flatDamage.GetValue(statusManager.controller);
        increaseRatio = ratioDamage.GetValue(statusManager.controller);
    }
}
