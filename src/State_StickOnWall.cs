/*
 * State that hands a player's wall-stick behaviour to StickOnWallHandler while the state machine
 * is in it. Per-frame logic runs before the base update, and physics logic runs after the base
 * fixed update. On exit, the handler's exit is called only if it is still handling a wall.
 */
using Magic.StateMachine;
using UnityEngine;
using System;
using System.Collections.Generic;

public class State_StickOnWall : State
{
    [SerializeField] public StickOnWallHandler stickHandler;

    public override UnityEngine.Object LinkedData
    {
        get { return stickHandler; }
    }

    public override object Clone()
    {
        return new State_StickOnWall()
        {
            parentStateID = parentStateID,
            stateMachine = stateMachine,
            childstatesID = new List<int>(childstatesID),
            tags = new List<string>(tags),
            stickHandler = stickHandler
        };
    }

    public override void Init()
    {
        base.Init();

    }

    public override void Enter()
    {
        base.Enter();
    }

    public override void FixedUpdateState()
    {
        base.FixedUpdateState();

        stickHandler.FixedUpdateStickOnWall();
    }

    public override void UpdateState()
    {
        stickHandler.UpdateStickOnWall();

        base.UpdateState();
    }

    public override void Exit()
    {
        base.Exit();

        // Guarded so the handler's exit logic does not run when the handler has already stopped
        // handling the wall.
        if (stickHandler.IsHandlingWall)
            stickHandler.ExitStickOnWall();
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        // Searches the root of the state machine's controller when no handler is assigned.
        if (stickHandler == null)
            stickHandler = StateMachine.controller.transform.root.GetComponentInChildren<StickOnWallHandler>();
    }

    public override void GetTransitionParam(object param)
    {
        base.GetTransitionParam(param);


    }
}
