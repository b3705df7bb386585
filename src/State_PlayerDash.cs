/*
 * Dash state for the player. FixedUpdateState drives the DashHandler each physics step. Exit stops
 * a dash that is still running and records the exit time, which CanBreakDoor uses to allow door
 * breaking for a short time after the state ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class State_PlayerDash : Magic.StateMachine.State
{
    [SerializeField]
    public DashHandler dashHandler;

    public float LastQuitStateTime { get; private set; } = -1;

    /// <summary>
    /// True while active, or within destroyDoorTimingAfterQuitState seconds of the last exit; with
    /// a 0.2 s window and an exit at 10.0 s it stays true until 10.2 s.
    /// </summary>
    public bool CanBreakDoor() => isActive || Time.time - LastQuitStateTime <= dashHandler.allData.CurrentData.destroyDoorTimingAfterQuitState;

    public override UnityEngine.Object LinkedData
    {
        get
        {
            return dashHandler;
        }
    }

    public override object Clone()
    {
        return new State_PlayerDash()
        {
            parentStateID = parentStateID,
            stateMachine = stateMachine,
            childstatesID = new List<int>(childstatesID),
            tags = new List<string>(tags),
            dashHandler = dashHandler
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
        dashHandler.FixedUpdateDash();
    }
    public override void Exit()
    {
        base.Exit();
        if (dashHandler.IsDashing)
            dashHandler.ExitDash();

        // Recorded after the dash is stopped, so CanBreakDoor's window starts at the moment the
        // state is left.
        LastQuitStateTime = Time.time;
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (dashHandler == null)
            dashHandler = controller.transform.root.GetComponentInChildren<DashHandler>();
    }

    public override void GetTransitionParam(object param)
    {
        base.GetTransitionParam(param);
    }
}
