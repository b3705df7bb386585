/*
 * Enemy state that adds no behaviour of its own: it has no linked data, and every lifecycle,
 * message and link call is forwarded to the base State.
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_EnemyBase : State
{

    public override UnityEngine.Object LinkedData { get { return null; } }

    /// <summary>
    /// Clone copies the child ID and tag lists into new lists, so the copy's lists can change
    /// without touching the original. The state machine reference is shared.
    /// </summary>
    public override object Clone()
    {
        return new State_EnemyBase()
        {
            parentStateID = parentStateID,
            childstatesID = new System.Collections.Generic.List<int>(childstatesID),
            stateMachine = stateMachine,
            tags = new System.Collections.Generic.List<string>(tags),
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

    public override bool TransitionOverride(string tag)
    {
        return base.TransitionOverride("");
    }



    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

    }
}
