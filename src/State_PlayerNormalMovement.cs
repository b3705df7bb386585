/*
 * Player state machine state for ordinary ground and air movement. Dependencies are taken from the
 * serialized fields, or else found among the root's children. Each frame it updates the idle
 * animation and then reads inputs in priority order: drop through a one-way platform, attack, jump
 * or wall jump, and dash or skill use. The first input that acts skips the base update for that
 * frame. Each physics step it shapes the stick input, applies movement and jump physics, and lets
 * the wall handler start sticking.
 */
using UnityEngine;
using System;
using Magic.StateMachine;
using Magic.Helpers;
using System.Collections.Generic;

[System.Serializable]
public class State_PlayerNormalMovement : State
{
    /// <summary>
    /// Jump is attempted only while this is true. When it is false and the jump button is not held,
    /// it is set back to true and the buffered jump is released.
    /// </summary>
    bool jumpReleasedSinceLastOne = true;

    public override UnityEngine.Object LinkedData
    {
        get { return player.movementHandler; }
    }

    public PlayerDeathApprenticeControllableController player;
    public SkillsManager skills;
    public GroundCheck groundCheck;
    public FallFromOneWayHandler fallFromOneWayHandler;
    public StickOnWallHandler stickOnWall;

    /// <summary>
    /// Copies component references directly but builds new child-ID and tag lists, so a clone does
    /// not share those lists with the source.
    /// </summary>
    public override object Clone()
    {
        return new State_PlayerNormalMovement()
        {
            parentStateID = parentStateID,
            stateMachine = stateMachine,
            childstatesID = new List<int>(childstatesID),
            tags = new List<string>(tags),
            player = player,
            skills = skills,
            groundCheck = groundCheck,
            fallFromOneWayHandler = fallFromOneWayHandler,
            stickOnWall = stickOnWall

        };
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        if (player == null)
            player = StateMachine.transform.root.GetComponentInChildren<PlayerDeathApprenticeControllableController>();

        if (stickOnWall == null)
            stickOnWall = StateMachine.transform.root.GetComponentInChildren<StickOnWallHandler>();

        if (skills == null)
            skills = StateMachine.transform.root.GetComponentInChildren<SkillsManager>();

        if (fallFromOneWayHandler == null)
            fallFromOneWayHandler = StateMachine.transform.root.GetComponentInChildren<FallFromOneWayHandler>();

        if (groundCheck == null)
            groundCheck = StateMachine.transform.root.GetComponentInChildren<GroundCheck>();
    }

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Re-enables turning and flipping and turns the attack collider off before the base enter
    /// logic runs.
    /// </summary>
    public override void Enter()
    {
        player.uturnHandler.CanPerformUturn = true;
        player.uturnHandler.CanFlipCharacter = true;
        player.fight.AttackColliderOff();

        base.Enter();
    }

    public override void UpdateState()
    {
        player.playerAnim.UpdateWaiting();

        if (!GetInputs())
            return;

        base.UpdateState();
    }

    public override void FixedUpdateState()
    {
        float horizontal = player.inputHandler.GenericData.Horizontal;
        float vertical = player.inputHandler.GenericData.Vertical;

        // Under the WalkOnRoof rule, horizontal input is mirrored while the player is on the roof,
        // so pushing right still moves right on screen.
        if (SingletonNoEdit<SpecialRules>.singleton.IsRuleActive(SpecialRules.RuleType.WalkOnRoof))
        {
            if (player.movementHandler.WalkOnRoof())
            {
                horizontal = horizontal * -1;
            }
        }


        //Uturn !
        player.uturnHandler.MeshDirectionChoose(horizontal, vertical, player.movementHandler.Velocity.x, player.jump.IsJumping);
        // Outside a U-turn, a small push against the sprite's facing is ignored. For example, with
        // a threshold of 0.3, an input of -0.2 while facing right becomes 0.
        if (!(player.uturnHandler.IsPerformingUturn()) && player.uturnHandler.CanFlipCharacter)
        {
            if ((player.uturnHandler.GetSpriteDirection() > 0 && horizontal < 0) || (player.uturnHandler.GetSpriteDirection() < 0 && horizontal > 0))
            {
                if (Mathf.Abs(horizontal) < player.uturnHandler.allData.CurrentData.minHorizontalChangeSide)
                {
                    horizontal = 0f;
                }
            }
        }


        // A mostly vertical stick ignores weak horizontal input. For example, vertical 0.8 with
        // horizontal 0.3 sets horizontal to 0, while horizontal 0.6 is kept.
        if (vertical < -0.5f || vertical > 0.5f)
        {

            if (Mathf.Abs(horizontal) < 0.5f)
            {
                horizontal = 0f;
            }
        }

        if (vertical < -0.5f || vertical > 0.5f)
        {
            if (Mathf.Abs(horizontal) < 0.5f)
            {
                horizontal = 0f;
            }
        }


        // Movement runs before the jump update and the wall-stick check, so both of those see this
        // step's velocity.
        player.movementHandler.NormalMovement(horizontal, vertical, player.jump.GetCurrentMoveXSpeed());

        player.jump.FixedUpdateCurrentJumpAndBehaviors();

        if (stickOnWall)
        {
            stickOnWall.StartStickOnWallIfNecessary();
        }

        base.FixedUpdateState();
    }

    /// <summary>
    /// Returns false when an input started an action, which makes UpdateState skip the base update
    /// for that frame. Inputs are read only for a living player while time is not paused, and
    /// otherwise the method returns true.
    /// </summary>
    bool GetInputs()
    {
        if (player != null && player.healthManager.IsDead == false && PauseManager.IsTimePaused == false)
        {


            // INPUT FALL FROM ONE WAY //
            if (fallFromOneWayHandler.IsTryingToFall)
            {
                if (fallFromOneWayHandler.TryToFallFromOneWay())
                {
                    return false;
                }
            }

            // INPUT ATK //
            if (player.fight.UpdatePlayerAtkInput())
            {
                return false;
            }


            // INPUT JUMP //
            bool isBehindWall = player.movementHandler.GetIsGrounded() == false && (player.wallCheckController.HasWallFront || player.wallCheckController.HasWallBack);

            // A jump or wall jump takes priority over the dash and skill inputs checked below.
            if (jumpReleasedSinceLastOne && player.jump.HandleShouldJumpOrWallJump(player.wallCheckController, player.uturnHandler, player.Statemachine))
            {
                return false;
            }

            if (!jumpReleasedSinceLastOne && !player.inputHandler.GetInputValue(InputBtn.Jump, DisabledType.NeverDisable))
            {
                jumpReleasedSinceLastOne = true;
                player.jump.inputBuffer.ReleaseInput(InputBtn.Jump);
            }


            //INPUT SKILLS//

            if (player.inputHandler.GetInputValue(InputBtn.Dash))
            {
                player.playerFight.dashhandler.inputBuffer.PressInput(InputBtn.Dash);
                return false;
            }

            if (player.playerFight.dashhandler.inputBuffer.InputCount > 0)
            {
                if (skills.allData.CurrentData.CanUseNow() == true)
                {
                    skills.allData.CurrentData.Use();
                    return false;
                }
            }
        }

        return true;
    }

    public override void Exit()
    {
        base.Exit();
    }
    public override void ReceiveMessage(Enum enumValue, object value = null)
    {
        base.ReceiveMessage(enumValue);
    }
    /// <summary>
    /// Ignores the requested tag and asks the base class with an empty tag.
    /// </summary>
    public override bool TransitionOverride(string tag)
    {
        return base.TransitionOverride("");
    }
    public override void GetTransitionParam(object param)
    {
        base.GetTransitionParam(param);
    }
    public override void FixedUpdatePlayerIAState()
    {
        base.FixedUpdatePlayerIAState();
    }
}
