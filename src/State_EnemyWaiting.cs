/*
 * Idle state in which an enemy plays its "Waiting" animation with detection switched on, and moves
 * to "Surprised" when the PlayerDetectorBehavior reports a newly detected player. The detection
 * callback is attached in Enter and detached in Exit, so it can only trigger a transition while
 * this state is active.
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_EnemyWaiting : State
{

    public PlayerDetectorBehavior playerDetect;
    public ControllerAnimation anim;

    public override UnityEngine.Object LinkedData
    {
        get
        {
            return playerDetect;
        }
    }

    public override object Clone()
    {
        return new State_EnemyWaiting()
        {
            parentStateID = parentStateID,
            childstatesID = new System.Collections.Generic.List<int>(childstatesID),
            tags = new System.Collections.Generic.List<string>(tags),

            stateMachine = stateMachine,
            playerDetect = playerDetect,
            anim = anim,
        };
    }

    public override void Init()
    {
        base.Init();
    }
    public override void Enter()
    {
        base.Enter();
        playerDetect.DetectionEnable = true;
        // Each Enter adds one GoSurprised handler and each Exit removes one. That pairing keeps at
        // most one handler attached while the state runs.
        playerDetect.OnDetectNewplayerEvt += GoSurprised;

        anim.PlayAnim("Waiting", 0);
    }

    private void GoSurprised()
    {
        this.StateMachine.TransitionTo("Surprised");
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
        playerDetect.OnDetectNewplayerEvt -= GoSurprised;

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
        if (playerDetect == null)
            playerDetect = stateMachine.controller.GetComponentInChildren<PlayerDetectorBehavior>();

        // anim is looked up under the controller's transform, while playerDetect is looked up
        // under the controller itself.
        if (anim == null)
            anim = stateMachine.controller.transform.GetComponentInChildren<ControllerAnimation>();

    }
}
