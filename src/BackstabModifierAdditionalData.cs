/*
 * Backstab modifier. Before a hit, when the controller's backstab value is positive and the
 * attacker's and receiver's x scales share a sign, it adds that value to the fight component's
 * temporary damage and queues a status feedback. On hit, it clears the flag and runs the
 * configured game actions on the receiver.
 */
using Magic;
using UnityEngine;

public class BackstabModifierAdditionalData : AttackSetGroupAdditionalData
{
    public GameAction[] onHitAction;
    
    public HandleFloat backStabAmountHandle = new HandleFloat(0f, "BackStab", typeof(BackstabModifierAdditionalData));

    [StatuFeedback]
    public int statuFeedback;

    private bool damageWasAdded = false;

    public override bool CanUse(MagicCustomController controller)
    {
        // The modifier is usable only when the resolved backstab amount is above zero.
        return backStabAmountHandle.GetValue(controller) > 0.0f;
    }
    
    /// <summary>
    /// The receiver is ignored; the result matches the single-argument overload.
    /// </summary>
    public bool CanUse(MagicCustomController controller, DamageReceiver receiver)
    {
        return CanUse(controller);
    }

    public override void OnChoose(MagicCustomController controller)
    {
        return;
    }

    public override void OnUse(MagicCustomController controller)
    {
        return;
    }

    public override void OnBeforeHit(MagicCustomController controller, DamageReceiver receiver)
    {
        // Reset first, so a missing fight component leaves no stale flag from a previous hit.
        damageWasAdded = false;
        if (controller.TryGetSpecificBehavior(out PlayerMeleeFightComponent pmfc))
        {
            // Equal x-scale signs mean both controllers are oriented the same way.
            if (backStabAmountHandle.GetValue(controller) > 0.0f && Mathf.Sign(controller.transform.localScale.x) == Mathf.Sign(receiver.controller.transform.localScale.x))
            {
                pmfc.TemporaryAdditionalDamage += backStabAmountHandle.GetValue(controller);

                pmfc.TemporaryStatusApplied.Add(statuFeedback);

                damageWasAdded = true;
            }
            else
            {
                damageWasAdded = false;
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

        // OnHitAction instances also receive the attacking collider; other actions get only the
        // receiver.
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
}
