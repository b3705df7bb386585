using UnityEngine;

/// <summary>
/// An action that a fight runs when damage is applied, told who received it and who gave it.
/// </summary>
public abstract class OnApplyDamageAction : GameAction
{
    /// <summary>
    /// Run from a plain list, the caller is the receiver and there is no giver.
    /// </summary>
    public override void Action(MonoBehaviour actionCaller)
    {
        Action(actionCaller, (MonoBehaviour)null);
    }

    public override void Action(MonoBehaviour actionCaller, Object context)
    {
        Action(actionCaller, context as MonoBehaviour);
    }

    public abstract void Action(MonoBehaviour receiver, MonoBehaviour giver);

    public abstract void Action(DamageReceiver receiver, FightComponent atkCpt, MagicCustomController originalAttacker, ContactPoint2D collision2D);

    public abstract void Action(DamageReceiver receiver, FightComponent atkCpt, MagicCustomController originalAttacker, ContactPoint2D collision2D, Vector2 contactPoint);

    /// <summary>
    /// Run with the direction of the hit only.
    /// </summary>
    public abstract void Action(Vector2 direction);
}
