/*
 * State for the player hanging from a hook. It leaves for NormalMovement as soon as the
 * HookManager reports the hook detached or the JumpController handles a jump. Exit releases a hook
 * that is still attached, so leaving by any route detaches it.
 */
using UnityEngine;
using System.Collections.Generic;

public class State_Hooked : Magic.StateMachine.State
{
    [SerializeField]
    public HookManager hookManager;
    public JumpController jump;

    public override Object LinkedData
    {
        get
        {
            // Exposes the HookManager as this state's linked data.
            return hookManager;
        }
    }

    public override object Clone()
    {
        return new State_Hooked()
        {
            parentStateID = this.parentStateID,
            stateMachine = this.stateMachine,
            childstatesID = new List<int>(this.childstatesID),
            tags = new List<string>(this.tags),
            hookManager = this.hookManager,
            jump = this.jump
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


    public override void UpdateState()
    {
        base.UpdateState();

        if(!hookManager.IsHookAttached())
        {
            base.StateMachine.TransitionTo("NormalMovement");
            return;
        }

        // The bool cast is Unity's object check, so without a JumpController jumping off the hook
        // is just skipped.
        if ((bool)jump && jump.HandleShouldSimpleJump(true, true))
        {
            base.StateMachine.TransitionTo("NormalMovement");
            return;
        }
    }
    public override void Exit()
    {
        base.Exit();        
        if (hookManager.IsHookAttached())
            hookManager.ExitHook();
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        // References are searched for under the controller's root only when they are not already
        // set.
        if(hookManager == null)
        {
            hookManager = controller.transform.root.GetComponentInChildren<HookManager>();
        }

        if(jump == null)
        {
            jump = controller.transform.root.GetComponentInChildren<JumpController>();
        }
    }

    public override void GetTransitionParam(object param)
    {
        base.GetTransitionParam(param);
    }
}
