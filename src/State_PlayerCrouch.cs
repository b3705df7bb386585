/*
 * Crouch state for the player that adds nothing to the base State: each override forwards to it,
 * and with no linked components LinkedData is null.
 */
using UnityEngine;
using System.Collections.Generic;

public class State_PlayerCrouch : Magic.StateMachine.State
{
   

    public override UnityEngine.Object LinkedData
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Copies the base fields, with new child and tag lists so a clone doesn't share them with this
    /// state.
    /// </summary>
    public override object Clone()
    {
        return new State_PlayerCrouch()
        {
            parentStateID = parentStateID,
            stateMachine = stateMachine,
            childstatesID = new List<int>(childstatesID),
            tags = new List<string>(tags)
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
    }
    public override void Exit()
    {
        base.Exit();
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
    }

    public override void GetTransitionParam(object param)
    {
        base.GetTransitionParam(param);
    }
}
