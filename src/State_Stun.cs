/*
 * Stun state that calls StunHandler on entry, on every fixed step and on exit. When leaving, it
 * resets the CombatBehaviorHandler's cooldown and forced decisions, so neither carries over into
 * combat.
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_Stun : State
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
        return new State_Stun()
        {
            parentStateID = parentStateID,
            stateMachine = stateMachine,
            childstatesID = new System.Collections.Generic.List<int>(childstatesID),
            tags = new System.Collections.Generic.List<string>(tags),
            stunHandler = stunHandler,
        };
    }

    public override void Init()
    {
        base.Init();
    }
    public override void Enter()
    {


        base.Enter();
        // stunHandler is used here without a null check, so LinkAllDependencies has to have found
        // one before Enter runs.
        stunHandler.EnterStateStun();

    }

    public override void FixedUpdateState()
    {

        base.FixedUpdateState();

        stunHandler.FixedUpdateStun();
    }

    public override void Exit()
    {
        base.Exit();
        stunHandler.ExitStateStun();


        // combatBehavior is optional; without one, only the stun handler's exit runs.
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
