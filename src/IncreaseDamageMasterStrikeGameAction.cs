using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

/// <summary>
/// Statu gave when you has parry an attack, when the nextt attack
/// reach the ennemy it'll do this damage bonus then remove the stat.
/// May be current to other.
/// </summary>
public class IncreaseDamageMasterStrikeGameAction : ModifyDamageStatusGameAction
{
    public HandleFloat masterStrikeBonusDamageHandle = new HandleFloat(50.0f, "MasterStrikeBonusDamage", typeof(IncreaseDamageMasterStrikeGameAction));

    /// <summary>
    /// This applies unconditionally on every call. The status itself must be removed to stop the
    /// bonus.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        increaseDamage = masterStrikeBonusDamageHandle.GetValue(statusManager.controller);
    }
}
