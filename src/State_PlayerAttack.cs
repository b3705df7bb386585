/*
 * State for the player while attacking. The fight component tracks the attack, while this state
 * keeps jumping available: it checks jump and wall-jump input each frame and advances the current
 * jump in fixed updates. Exit closes any attack still in progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class State_PlayerAttack : Magic.StateMachine.State
{

    public ComplexFightComponent fightC;    
    public PlayerDeathApprenticeControllableController player;

    public override UnityEngine.Object LinkedData
    {
        get
        {
            // Exposes the fight component's attack set groups when both exist, otherwise null.
            if (fightC && fightC.allAttackSetGroups != null)
                return fightC.allAttackSetGroups;

            return null;
        }
    }

    public override object Clone()
    {
        return new State_PlayerAttack()
        {
            //base clone
            parentStateID = parentStateID,
            stateMachine = stateMachine,
            childstatesID = new List<int>(childstatesID),
            tags = new List<string>(tags),
            fightC = fightC,
            player = player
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

        bool airDashBothDirection = (!((ControllerMovement)player.movementHandler).GetIsGrounded() && (player.wallCheckController.HasWallFront || player.wallCheckController.HasWallBack));

        // The jump controller receives the wall check, U-turn handler and state machine, so a jump
        // or wall jump can be handled during the attack.
        player.jump.HandleShouldJumpOrWallJump(player.wallCheckController, player.uturnHandler, player.Statemachine);
    }

    public override void FixedUpdateState()
    {
        base.FixedUpdateState();

        player.jump.FixedUpdateCurrentJumpAndBehaviors();
    }

    public override void Exit()
    {
        base.Exit();
        
        // Calls OnAtkExit only when an attack is still in progress as the state ends.
        if(fightC.IsInAtk)
        fightC.OnAtkExit();
    }

    /// <summary>
    /// Set by CanExitState from the tag of the requested next state.
    /// </summary>
    bool nextStateIsNormalMove = false;

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if(fightC == null)
            fightC = controller.transform.root.GetComponentInChildren<ComplexFightComponent>();
        if(player == null)
            player = controller.transform.root.GetComponentInChildren<PlayerDeathApprenticeControllableController>();
    }

    public override void GetTransitionParam(object param)
    {
        base.GetTransitionParam(param);
    }

    public override bool CanExitState(string nextStateTag)
    {
        // Records whether the requested next state is tagged NormalMovement, then lets the base
        // decide.
        nextStateIsNormalMove = nextStateTag == "NormalMovement";

        return base.CanExitState(nextStateTag);
    }
}
