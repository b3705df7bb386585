/*
 * Death state for the player. After base.Enter it calls the movement handler's NormalMovement once
 * with (0, 0, -1, -1), and it adds no per-frame behavior.
 */
using UnityEngine;
using System.Collections.Generic;

public class State_PlayerDead : Magic.StateMachine.State
{
    public PlayerDeathApprenticeControllableController player;

    public override UnityEngine.Object LinkedData
    {
        get
        {
            return null;
        }
    }

    public override object Clone()
    {
        return new State_PlayerDead()
        {
            //base clone
            parentStateID = parentStateID,
            stateMachine = stateMachine,
            childstatesID = new List<int>(childstatesID),
            tags = new List<string>(tags),
            player = player
        };
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        // Found under the state machine's root when not assigned; Enter needs it because it uses
        // player without a null check.
        if (player == null)
            player = StateMachine.transform.root.GetComponentInChildren<PlayerDeathApprenticeControllableController>();
    }

    public override void Enter()
    {
        base.Enter();
        player.movementHandler.NormalMovement(0, 0, -1, -1);
    }
}
