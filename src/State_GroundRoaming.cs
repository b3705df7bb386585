/*
 * Roaming state for a ground enemy, built like the flying one. GroundRoamingHandler is set up on
 * Enter with false and ticked each fixed step, and the player detector triggers "Surprised". Here
 * every move to "Surprised" is also gated by the handler's CanChangeToSurprisedState.
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_GroundRoaming : State
{
    public GroundRoamingHandler groundRoamingHandler;
    public PlayerDetectorBehavior playerDetect;

    public override UnityEngine.Object LinkedData { get { return groundRoamingHandler; } }

    public override object Clone()
    {
        return new State_GroundRoaming()
        {
            parentStateID = parentStateID,

            childstatesID = new System.Collections.Generic.List<int>(childstatesID),


            stateMachine = stateMachine,
            tags = new System.Collections.Generic.List<string>(tags),
            groundRoamingHandler = groundRoamingHandler,
            playerDetect = playerDetect,
        };
    }

    public override void Init()
    {
        base.Init();
    }
    public override void Enter()
    {
        base.Enter();
        groundRoamingHandler.InitRoaming(false);
        playerDetect.OnDetectNewplayerEvt += GoSurprised;
        // Covers entering while the detector is already Aware. If CanChangeToSurprisedState is
        // false at that moment, the enemy keeps roaming, and only a later new-player event can
        // send it to "Surprised".
        if (playerDetect.CurrentState == PlayerDetectorBehavior.State.Aware)
            GoSurprised();
    }

    private void GoSurprised()
    {
        // Checked on every call, both from Enter and from the detector event, so the roaming
        // handler can hold off the transition.
        if(groundRoamingHandler.CanChangeToSurprisedState)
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

        // Ground movement is driven from the fixed step, after base.FixedUpdateState.
        groundRoamingHandler.RoamingFixedUpdate();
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


    public override void GetTransitionParam(object param)
    {
        base.GetTransitionParam(param);

    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (groundRoamingHandler == null)
            groundRoamingHandler = stateMachine.controller.GetComponentInChildren<GroundRoamingHandler>();

        if (playerDetect == null)
            playerDetect = stateMachine.controller.GetComponentInChildren<PlayerDetectorBehavior>();
    }
}
