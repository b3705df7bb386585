/*
 * Master-strike modifier. Before a hit, an integer roll against the master-strike chance adds a
 * flat bonus damage to the fight component's temporary damage and queues a status feedback. On
 * hit, it clears the flag and runs the configured game actions on the receiver. GetValue exposes
 * the bonus so other code can read it.
 */
using Magic;
using UnityEngine;

public class MasterStrikeModifierAdditionalData : AttackSetGroupAdditionalData
{
    public GameAction[] onHitAction;

    public HandleFloat masterStrikeHandle = new HandleFloat(0f, "MasterStrike", typeof(MasterStrikeModifierAdditionalData));

    public HandleFloat masterStrikeBonusDamageHandle = new HandleFloat(50f, "MasterStrikeBonusDamage", typeof(MasterStrikeModifierAdditionalData));

    [StatuFeedback]
    public int statuFeedback;

    private bool damageWasAdded = false;

    private float temporaryAdditionalDamageAdded;

    public override bool CanUse(MagicCustomController controller)
    {
        // Always false, so this modifier is never offered through CanUse.
        return false;
    }

    public override void OnChoose(MagicCustomController controller)
    {
        return;
    }

    public override void OnUse(MagicCustomController controller)
    {
        return;
    }

    /// <summary>
    /// Returns the bonus damage (default 50), not the proc chance.
    /// </summary>
    public float GetValue(MagicCustomController controller)
    {
        return masterStrikeBonusDamageHandle.GetValue(controller);
    }

    public override void OnBeforeHit(MagicCustomController controller, DamageReceiver receiver)
    {
        damageWasAdded = false;
        // The integer roll covers 0 to 100 inclusive; for example, a chance of 25 procs on rolls 0
        // through 25.
        if (Random.Range(0, 101) <= masterStrikeHandle.GetValue(controller))
        {
            if (controller.TryGetSpecificBehavior(out PlayerMeleeFightComponent pmfc))
            {
                // Adds to any temporary damage already accumulated, for example from a backstab on
                // the same hit.
                pmfc.TemporaryAdditionalDamage += masterStrikeBonusDamageHandle.GetValue(controller);

                pmfc.TemporaryStatusApplied.Add(statuFeedback);

                damageWasAdded = true;
            }
        }
    }

    public override void OnHit(MagicCustomController controller, DamageReceiver receiver, FightCollider atkCol)
    {
        if (damageWasAdded)
        {
            if (controller.TryGetSpecificBehavior(out PlayerMeleeFightComponent pmfc))
            {
                damageWasAdded = false;
            }
        }

        // OnHitAction instances also receive the attacking collider; others get only the receiver.
        foreach (GameAction action in onHitAction)
        {
            if (action is OnHitAction onHitAction)
            {
                onHitAction.Action(receiver, atkCol);
                continue;
            }
            action.Action(receiver);
        }
    }

    public override string GetModifierName(MagicCustomController controller)
    {
        string modName = base.GetModifierName(controller);
        // Stores the chance so the name reads, for example, "Name ( 25% )".
        valueModifier = masterStrikeHandle.GetValue(controller);
        return modName + " ( " + valueModifier.ToString() + "% )";
    }
}
