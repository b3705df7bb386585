/*
 * State that freezes a controller: on entry it zeroes movement, cancels any jump flag, stops all
 * melee attacks and blocks joystick control of the player camera. On exit it unblocks the camera.
 * It exposes no linked data.
 */
using UnityEngine;
using Magic.StateMachine;
using System.Collections.Generic;

public class State_Wait : State
{
    public ControllerMovement movement;


    public override UnityEngine.Object LinkedData
    {
        get {return null; }
    }

    public override object Clone()
    {
        return new State_Wait()
        {
            parentStateID = parentStateID,
            stateMachine = stateMachine,
            childstatesID = new List<int>(childstatesID),
            tags = new List<string>(tags),
            movement = movement
        };
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        // Falls back to the ControllerMovement found among the controller's children when none is
        // serialized.
        if (movement == null)
            movement = StateMachine.controller.GetComponentInChildren<ControllerMovement>();
    }

    public override void Enter()
    {
        base.Enter();

        movement.NormalMovement(0, 0, 0, 0);

        DAJumpHandler jumpHandler = null;

        // Jump and fight components are optional, so each is reset only when the controller has
        // it.
        if(movement.controller.TryGetSpecificBehavior<DAJumpHandler>(out jumpHandler))
        {
            if(jumpHandler.IsJumping)
            {
                jumpHandler.IsJumping = false;
            }
        }

        PlayerMeleeFightComponent playerfight = null;

        if(movement.controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out playerfight))
        {
            playerfight.StopAllAttacks();
        }

        // Set on enter and cleared on exit, so the camera joystick is blocked only while this
        // state is active.
        SerializedSingletonMagic<ClassicPlayerCamera>.singleton.BlockedJoystickMovement = true;
    }

    public override void Exit()
    {
        base.Exit();

        SerializedSingletonMagic<ClassicPlayerCamera>.singleton.BlockedJoystickMovement = false;
    }
}
