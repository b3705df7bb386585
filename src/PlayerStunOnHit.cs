/*
 * Stuns the player when hit by stopping any melee attack, holding the animator's lock flag and
 * parking the state machine in "Wait" for lockTimer seconds before restoring "NormalMovement".
 * When the cantCancelPlayerAttack handle is true, the attack and movement are left alone.
 */
using UnityEngine;
using Magic.Helpers;
using Magic.StateMachine;

public class PlayerStunOnHit : GameAction
{
    public float lockTimer = 1f;

    public GameAction[] onEffectiveHit;

    public HandleBool cantCancelPlayerAttack = new HandleBool(false, "cantCancelPlayerAttack", typeof(PlayerStunOnHit));

    private int animLockParam = Animator.StringToHash("LockAfterStun");
    private int animHit = Animator.StringToHash("Hit");
    
    public override void Action(MonoBehaviour actionCaller)
    {
        if(!(actionCaller is MagicBehavior))
        {
            return;
        }

        PlayerMeleeFightComponent fight = null;
        (actionCaller as MagicBehavior).controller.TryGetSpecificBehavior(out fight);

        bool cantCancele = cantCancelPlayerAttack.GetValue((actionCaller as MagicBehavior).controller);
        // && binds tighter than ||, so the effective-hit actions run when cancelling is allowed,
        // or when a fight component exists and is neither attacking nor charging.
        if (!cantCancele || fight != null && !fight.IsInAtk && !fight.IsInChargeAtk)
        {
            onEffectiveHit?.Execute(actionCaller);
        }

        // Stopping here keeps an uncancellable attack running and skips the stun entirely.
        if (cantCancele)
        {
            return;
        }

        if (fight != null)
        {
            fight.StopAllAttacks();
        }

        /// Stun
        ControllerAnimation anim = null;
        if ((actionCaller as MagicBehavior).controller.TryGetSpecificBehavior(out anim) && anim.Animator)
        {
            anim.SetBool(animLockParam, true);

            StateMachine state = null;
            if ((actionCaller as MagicBehavior).controller.TryGetSpecificBehavior(out state))
            {
                state.TransitionTo("Wait");
                // The lock flag and state are restored together after lockTimer seconds; with the
                // default of 1, the player waits one second.
                MagicUtility.RunAfter(() => BackToNormalMovement(state, anim), lockTimer);
            }
        }
        
    }

    private void BackToNormalMovement(StateMachine state, ControllerAnimation anim)
    {
        state.TransitionTo("NormalMovement");
        anim.SetBool(animLockParam, false);
    }
}
