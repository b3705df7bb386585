/*
 * Plays a surprise reaction through SurprisedHandler, picking a variant from the name of the state
 * the machine was in before, then waits for it to finish. Once it has finished, the enemy goes to
 * "Combat" if the detector still has a player nearby, and to "Roaming" otherwise.
 * previousStateForDifferentSurprise maps previous state names to variant indices.
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_Surprised : State
{

    public SurprisedHandler surprise;
    public PlayerDetectorBehavior playerDetector;
    [TooltipAttribute("")]
    public string[] previousStateForDifferentSurprise;


    public override UnityEngine.Object LinkedData
    {
        get
        {
            return surprise;
        }
    }

    public override object Clone()
    {
        return new State_Surprised()
        {
            parentStateID = parentStateID,
            childstatesID = new System.Collections.Generic.List<int>(childstatesID),
            stateMachine = stateMachine,
            tags = new System.Collections.Generic.List<string>(tags),
            surprise = surprise,
            playerDetector = playerDetector,
            previousStateForDifferentSurprise = previousStateForDifferentSurprise,
        };
    }

    public override void Init()
    {
        base.Init();
    }
    public override void Enter()
    {
        // A value of -1 means no entry matched, which is also the result when the array is null or
        // empty.
        int suddenType = -1;

        // The loop does not stop at a match, so the last matching index wins. Example: with
        // {"Waiting", "Roaming"} and "Roaming" as the previous state, suddenType becomes 1; with
        // "Combat" it stays -1.
        for (int i = 0; previousStateForDifferentSurprise != null && i < previousStateForDifferentSurprise.Length; i++)
        {
            if (stateMachine.GetPreviousStateName() == previousStateForDifferentSurprise[i])
            {
                suddenType = i;
            }
        }

        surprise.StartSuprise(suddenType);
        base.Enter();
    }

    public override void UpdateState()
    {
        // base.UpdateState runs only while the surprise is still playing. On the frame it
        // finishes, only the transition is requested.
        if (surprise.IsSurpriseFinished())

        {
            if (playerDetector.HasPlayerNearby())
            {
                this.StateMachine.TransitionTo("Combat");
            }
            else
                this.StateMachine.TransitionTo("Roaming");
        }
        else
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
        if (surprise == null)
            surprise = stateMachine.controller.GetComponentInChildren<SurprisedHandler>();

        if (playerDetector == null)
            playerDetector = stateMachine.controller.GetComponentInChildren<PlayerDetectorBehavior>();
    }
}
