using UnityEngine;

/// <summary>
/// An action that a hit runs with the receiver and the attack's collider.
/// </summary>
public abstract class OnHitAction : GameAction
{
    /// <summary>
    /// Run from a plain list, the receiver is the caller's damage receiver and there is no collider.
    /// </summary>
    public override void Action(MonoBehaviour actionCaller)
    {
        DamageReceiver receiver = actionCaller as DamageReceiver;
        if (receiver == null)
        {
            GetController(actionCaller)?.TryGetSpecificBehavior(out receiver);
        }
        Action(receiver, null);
    }

    public abstract void Action(DamageReceiver receiver, FightCollider atkCol);
}
