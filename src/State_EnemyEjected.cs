/*
 * Keeps an enemy in this state while its EjectionManager reports it as ejected, and sends it back
 * to "Combat" once that ends.
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_EnemyEjected : State
{

    public EjectionManager ejectionManager;

    public override UnityEngine.Object LinkedData
    {
        get
        {
            return ejectionManager;
        }
    }

    public override object Clone()
    {
        return new State_EnemyEjected()
        {
            parentStateID = parentStateID,
            childstatesID = new System.Collections.Generic.List<int>(childstatesID),
            stateMachine = stateMachine,
            tags = new System.Collections.Generic.List<string>(tags),
            ejectionManager = ejectionManager,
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
        // Polled each frame without a call to base.UpdateState. As soon as IsEjected is false, a
        // transition to "Combat" is requested.
        if (!ejectionManager.IsEjected)
            this.StateMachine.TransitionTo("Combat");
    }

    public override void LinkAllDependencies()
    {
        // Fills ejectionManager only when it was not assigned, searching the controller's
        // children.
        if (ejectionManager == null)
            ejectionManager = stateMachine.controller.GetComponentInChildren<EjectionManager>();

    }
}
