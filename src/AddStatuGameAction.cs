/*
 * A damage action that adds every configured status effect to a controller's StatusBehavior, each
 * with the same chance. All the hit overloads lead into AddTo, and the direction overload does
 * nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// Registers its status effects on a status behaviour: the receiver's when run on a hit, the
/// caller's own otherwise.
/// </summary>
public class AddStatuGameAction : OnApplyDamageAction
{
    [Serializable]
    public class ChanceToApply
    {
        public StatusChance chance;
    }

    public GenericStatusData[] effect = new GenericStatusData[0];
    public ChanceToApply statusChance = new ChanceToApply();

    public override void Action(MonoBehaviour receiver, MonoBehaviour giver)
    {
        AddTo(GetController(receiver));
    }

    public override void Action(DamageReceiver receiver, FightComponent atkCpt, MagicCustomController originalAttacker, ContactPoint2D collision2D)
    {
        // A null receiver passes null on to AddTo, which then does nothing.
        AddTo(receiver != null ? receiver.controller : null);
    }

    public override void Action(DamageReceiver receiver, FightComponent atkCpt, MagicCustomController originalAttacker, ContactPoint2D collision2D, Vector2 contactPoint)
    {
        Action(receiver, atkCpt, originalAttacker, collision2D);
    }

    public override void Action(Vector2 direction)
    {
    }

    private void AddTo(MagicCustomController controller)
    {
        // A controller without a StatusBehavior is skipped without any message.
        if (controller == null || !controller.TryGetSpecificBehavior(out StatusBehavior statusBehavior))
        {
            return;
        }
        for (int i = 0; i < effect.Length; i++)
        {
            // Null entries are skipped, so a partly filled array still applies the rest.
            if (effect[i] != null)
            {
                // When statusChance is null, a null chance is passed on.
                statusBehavior.RegisterEffect(effect[i], 0f, statusChance?.chance, null, 0, false);
            }
        }
    }
}
