/*
 * Enemy state that forwards every lifecycle and message call to the base State and has no linked
 * data. Its only rule of its own is in CanExitState, which refuses a transition to "Combat".
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_EnemyDead : State
{

    public override UnityEngine.Object LinkedData { get { return null; } }

    public override object Clone()
    {
        return new State_EnemyDead()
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


    public override bool CanExitState(string nextStateTag)
    {
        // Only "Combat" is refused here. Any other tag, such as "Roaming", is left to the base
        // CanExitState, so the state can still be left for other states when the base allows it.
        if (nextStateTag == "Combat")
            return false;

        return base.CanExitState(nextStateTag);
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

    }
}
