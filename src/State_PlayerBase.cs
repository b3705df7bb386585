/*
 * Player state with no behavior of its own: every override forwards to the base State. Clone
 * copies only the base fields, with fresh child and tag lists so clones don't share them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Magic.StateMachine;

public class State_PlayerBase : State
{
    public override UnityEngine.Object LinkedData
    {
        get { return null; }
    }

    public override object Clone()
    {
        return new State_PlayerBase()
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


    public override void UpdateState()
    {
        base.UpdateState();
    }

    public override void LateUpdateState()
    {
        base.LateUpdateState();
    }

    public override void FixedUpdateState()
    {
        base.FixedUpdateState();

    }
    public override void Exit()
    {
        base.Exit();
    }
    public override void ReceiveMessage(Enum enumValue, object value)
    {
        base.ReceiveMessage(enumValue, value);
    }

    /// <summary>
    /// Ignores the requested tag and always asks the base with an empty string, so the tag passed
    /// in never reaches the base.
    /// </summary>
    public override bool TransitionOverride(string tag)
    {
        return base.TransitionOverride("");
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
    }


    public override void FixedUpdatePlayerIAState()
    {
        base.FixedUpdatePlayerIAState();
    }
}
