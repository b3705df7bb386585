/*
 * Roaming state for a flying enemy. FlyRoamingHandler is set up on Enter and ticked in
 * FixedUpdateState, and the player detector sends the enemy to "Surprised". That transition fires
 * either from the detector's new-player event, which is subscribed from Enter to Exit, or at once
 * on Enter when the detector is already in the Aware state.
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_FlyRoaming : State
{
    public FlyRoamingHandler flyRoamingHandler;
    public PlayerDetectorBehavior playerDetect;

    public override UnityEngine.Object LinkedData { get { return flyRoamingHandler; } }

    public override object Clone()
    {
        return new State_FlyRoaming()
        {
            parentStateID = parentStateID,

            childstatesID = new System.Collections.Generic.List<int>(childstatesID),


            stateMachine = stateMachine,
            tags = new System.Collections.Generic.List<string>(tags),
            flyRoamingHandler = flyRoamingHandler,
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
        flyRoamingHandler.InitRoaming();
        // The handler is attached before the Aware check. If GoSurprised transitions right away,
        // the Exit that follows can still detach it.
        playerDetect.OnDetectNewplayerEvt += GoSurprised;
        // Covers entering while a player is already known, so the state does not wait for a new
        // detection event.
        if (playerDetect.CurrentState == PlayerDetectorBehavior.State.Aware)
            GoSurprised();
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

        // Roaming movement runs in the fixed step, after the base state's fixed update.
        flyRoamingHandler.RoamingFixedUpdate();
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
        if (flyRoamingHandler == null)
            flyRoamingHandler = stateMachine.controller.GetComponentInChildren<FlyRoamingHandler>();

        if (playerDetect == null)
            playerDetect = stateMachine.controller.GetComponentInChildren<PlayerDetectorBehavior>();
    }
}
