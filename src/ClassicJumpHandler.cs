using Magic.StateMachine;
using UnityEngine;

/// <summary>
/// A jump that follows its curve: the height reached is jumpCurve(t / jumpDuration) times the
/// jump's height, for as long as the jump button is held; letting go ends the rise and gravity
/// takes over. Against a wall in the air, the jump pushes away from it.
/// </summary>
public class ClassicJumpHandler : JumpController
{
    private static readonly int isGroundedParam = Animator.StringToHash("isGrounded");
    private static readonly int jumpParam = Animator.StringToHash("jump");
    private static readonly int jumpAnimIndexParam = Animator.StringToHash("jumpAnimIndex");

    /// <summary>The heights of the jumps, by jump index; an air jump uses at least the second.</summary>
    public float[] jumpHeights = { 3.5f, 2.5f };
    public AnimationCurve jumpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float jumpDuration = 0.4f;
    /// <summary>The horizontal speed while jumping; below zero, the movement's own.</summary>
    public float airSpeedX = -1f;
    public bool canWallJump = true;
    public float wallJumpSpeedX = 8f;
    /// <summary>Seconds after a wall jump during which the character does not stick to a wall.</summary>
    public float noStickOnWallAfterWallJump = 0.25f;

    public bool CanJump { get; set; } = true;

    private float jumpTime;
    private float jumpHeight;
    private float wallJumpDirection;
    private GenericGravityHandler.GravityModifier jumpGravityModifier;

    public override bool PerformJump(int jumpIndex = 0, int animIndex = 0, bool force = false, bool dontConsume = false)
    {
        if (!CanJump || movement == null)
        {
            return false;
        }
        bool fromGround = CanJumpFromGround;
        if (!force)
        {
            if (fromGround ? !IsJumpAbilityAvailable() : (AvailableJumps <= 0 || !IsDoubleJumpAbilityAvailable()))
            {
                return false;
            }
        }
        RaiseJustBeforeJump();
        if (!fromGround && !dontConsume && AvailableJumps > 0)
        {
            AvailableJumps--;
        }
        int index = Mathf.Clamp(fromGround ? jumpIndex : Mathf.Max(jumpIndex, 1), 0, jumpHeights.Length - 1);
        jumpHeight = jumpHeights.Length > 0 ? jumpHeights[index] : 0f;
        jumpTime = 0f;
        coyoteTimer = 0f;
        wallJumpDirection = 0f;
        IsJumping = true;
        HadJumped = true;
        movement.SetVerticalMovement(0f);
        if (gravity != null && jumpGravityModifier == null)
        {
            jumpGravityModifier = gravity.AddGravityModifier(0f);
        }
        if (anim != null)
        {
            anim.SetFloat(jumpAnimIndexParam, animIndex);
            anim.SetTrigger(jumpParam);
        }
        return true;
    }

    /// <summary>
    /// Keeps a jump press in the buffer and makes the jump it asks for when it can: a wall jump in
    /// the air beside a wall, else a plain jump. True when a jump was made.
    /// </summary>
    public virtual bool HandleShouldJumpOrWallJump(WallCheckController wallCheckController, UturnHandler uturn, StateMachine stateM)
    {
        if (inputHandler != null && inputHandler.GetInputValue(JumpInputID))
        {
            RegisterJumpToInputBuffer(JumpInputID);
        }
        if (inputBuffer != null ? !inputBuffer.HasInput(JumpInputID) : inputHandler == null || !inputHandler.GetInputValue(JumpInputID))
        {
            return false;
        }
        bool besideWall = wallCheckController != null && !CanJumpFromGround && (wallCheckController.HasWallFront || wallCheckController.HasWallBack);
        bool jumped;
        if (canWallJump && besideWall && uturn != null)
        {
            if (wallCheckController.HasWallFront)
            {
                uturn.FlipCharacter(true);
            }
            jumped = PerformJump(0, 1, true, true);
            if (jumped)
            {
                wallJumpDirection = uturn.GetSpriteDirection();
                wallCheckController.NoStickOnWall = noStickOnWallAfterWallJump;
            }
        }
        else
        {
            jumped = PerformJump();
        }
        if (!jumped)
        {
            return false;
        }
        if (inputBuffer != null)
        {
            inputBuffer.ConsumeInput(JumpInputID);
        }
        if (stateM != null && !stateM.IsStateActive("NormalMovement"))
        {
            stateM.TransitionTo("NormalMovement");
        }
        return true;
    }

    /// <summary>The horizontal speed to move at this step; below zero, the movement's own.</summary>
    public float GetCurrentMoveXSpeed()
    {
        return IsJumping ? airSpeedX : -1f;
    }

    /// <summary>Runs the rise of the current jump for one fixed step, and the air timers.</summary>
    public virtual void FixedUpdateCurrentJumpAndBehaviors()
    {
        float dt = Time.fixedDeltaTime;
        if (coyoteTimer > 0f)
        {
            coyoteTimer -= dt;
        }
        if (anim != null && groundCheck != null)
        {
            anim.SetBool(isGroundedParam, groundCheck.IsGrounded);
        }
        if (!IsJumping)
        {
            EndRise();
            return;
        }
        bool held = inputHandler == null || inputHandler.GetInputValue(JumpHoldInputID) || wallJumpDirection != 0f;
        if (!held || jumpTime >= jumpDuration || jumpDuration <= 0f)
        {
            IsJumping = false;
            EndRise();
            return;
        }
        float before = jumpCurve.Evaluate(jumpTime / jumpDuration);
        jumpTime += dt;
        float after = jumpCurve.Evaluate(Mathf.Min(jumpTime / jumpDuration, 1f));
        movement.SetVerticalMovement((after - before) * jumpHeight / dt);
        if (wallJumpDirection != 0f)
        {
            movement.AddMovement(new Vector2(wallJumpDirection * wallJumpSpeedX * (1f - jumpTime / jumpDuration), 0f));
        }
    }

    private void EndRise()
    {
        wallJumpDirection = 0f;
        if (jumpGravityModifier != null)
        {
            gravity.RemoveGravityModifier(jumpGravityModifier);
            jumpGravityModifier = null;
            if (movement.Velocity.y > 0f)
            {
                movement.SetVerticalMovement(0f);
            }
        }
    }
}
