/*
 * Freeze state that hands entry and exit to StunHandler. On leaving, it resets the
 * CombatBehaviorHandler's cooldown and forced decisions, so combat does not resume with values
 * from before the freeze.
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_Freeze : State
{
    [SerializeField]

    public StunHandler stunHandler;
    public CombatBehaviorHandler combatBehavior;

    public override UnityEngine.Object LinkedData
    {
        get
        {
            return stunHandler;
        }
    }

    public override object Clone()
    {
        return new State_Freeze()
        {
            parentStateID = parentStateID,
            stateMachine = stateMachine,
            childstatesID = new System.Collections.Generic.List<int>(childstatesID),
            tags = new System.Collections.Generic.List<string>(tags),
            stunHandler = stunHandler,
        };
    }

    public override void Enter()
    {


        base.Enter();

        // Both handler calls are skipped when no StunHandler was linked.
        if (stunHandler != null)
            stunHandler.EnterStateFreeze();
    }

    public override void Exit()
    {
        base.Exit();


        if (stunHandler != null)
            stunHandler.ExitStateFreeze();

        // The reset runs after the stun handler's exit. It is the same reset the combat state
        // performs in GoRoaming.
        if (combatBehavior != null)
        {
            combatBehavior.ReinitCooldown();
            combatBehavior.CleanForcedDecisions();
        }
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (stunHandler == null)
            stunHandler = stateMachine.controller.GetComponentInChildren<StunHandler>();

        if (combatBehavior == null)
            combatBehavior = stateMachine.controller.GetComponentInChildren<CombatBehaviorHandler>();

    }
}
