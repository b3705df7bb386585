/*
 * Critical-hit modifier. Before a hit, a roll against the crit chance multiplies the fight
 * component's temporary damage multiplier and adds the critical damage-type bit to the collider's
 * override. It remembers whether the override was already enabled, so OnHit can remove only what
 * it added. The two calls must come in pairs on the same instance, since the roll result and the
 * override state are kept in fields between them.
 */
using Magic;
using UnityEngine;

public class CriticalModifierAdditionalData : AttackSetGroupAdditionalData
{
    public HandleFloat critChanceHandle = new HandleFloat(0f, "CritChance", typeof(CriticalModifierAdditionalData)); 
    public HandleFloat critMultiplicatorHandle = new HandleFloat(2f, "CritMultiplicator", typeof(CriticalModifierAdditionalData)); 
    [DamageType]
    public int criticDamageType = 8;

    [StatuFeedback]
    public int statuFeedback;

    bool lastRollWasCrit = false;
    bool overrideWasEnabled = false;

    public override bool CanUse(MagicCustomController controller)
    {
        return critChanceHandle.GetValue(controller) > 0.0f;
    }

    public override void OnChoose(MagicCustomController controller)
    {
        return;
    }

    public override void OnUse(MagicCustomController controller)
    {
        return;
    }

    public override void OnBeforeHit(MagicCustomController controller, DamageReceiver dmgReceiver)
    {
        lastRollWasCrit = false;
        // A float roll from 0 to 100 compared with a percent. For example, a chance of 30 crits on
        // rolls up to 30, and a chance of 0 or below makes CanUse false.
        if (Random.Range(0f, 100f) <= critChanceHandle.GetValue(controller) && controller.TryGetSpecificBehavior(out PlayerMeleeFightComponent pmfc))
        {
            lastRollWasCrit = true;

            // Multiplies rather than sets, so it stacks with other multipliers; for example, 1.5
            // times the default 2 gives 3.
            pmfc.TemporaryDamageMultiplicator *= critMultiplicatorHandle.GetValue(controller);

            if (pmfc.fightCol.OverrideDamageTypeEnable)
            {
                overrideWasEnabled = true;
                // An existing override keeps its bits, and the critical bit is ORed in.
                pmfc.fightCol.OverrideDamageType |= criticDamageType;
            }
            else
            {
                overrideWasEnabled = false;
                // With no prior override, the critical type replaces the value entirely.
                pmfc.fightCol.OverrideDamageType = criticDamageType;
            }
            pmfc.fightCol.OverrideDamageTypeEnable = true;

            pmfc.TemporaryStatusApplied.Add(statuFeedback);
        }
    }

    public override void OnHit(MagicCustomController controller, DamageReceiver receiver, FightCollider atkCol)
    {
        if (lastRollWasCrit)
        {
            if (controller.TryGetSpecificBehavior(out PlayerMeleeFightComponent pmfc))
            {
                lastRollWasCrit = false;

                if (pmfc.fightCol.OverrideDamageTypeEnable)
                {
                    // Only the critical bit is removed. The override is turned off again when it
                    // was not enabled before the critical hit.
                    pmfc.fightCol.OverrideDamageType &= ~criticDamageType;
                    if (!overrideWasEnabled)
                    {
                        pmfc.fightCol.OverrideDamageTypeEnable = false;
                    }
                }
            }
        }
    }

    public override string GetModifierName(MagicCustomController controller)
    {
        string modName = base.GetModifierName(controller);
        // Stores the current chance so the displayed name shows it, for example "Name 25%".
        valueModifier = critChanceHandle.GetValue(controller);
        return modName + " " + valueModifier.ToString() + "%";
    }

    public override bool CanShow()
    {
        return true;
    }
}
