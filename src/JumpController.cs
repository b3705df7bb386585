using System;
using UnityEngine;

/// <summary>
/// The jumps of a character: one from the ground (or just after leaving it), then AvailableJumps
/// more in the air, given back on landing. Presses are kept in the input buffer until used.
/// </summary>
public abstract class JumpController : MagicBehavior, IOnAwake
{
    public ControllerMovement movement;
    public GroundCheck groundCheck;
    public GenericGravityHandler gravity;
    public ControllerAnimation anim;
    public GenericInputHandler inputHandler;
    public InputBuffer inputBuffer;

    public int maxAirJumps = 1;
    /// <summary>Seconds after walking off the ground during which a ground jump is still allowed.</summary>
    public float coyoteTime = 0.1f;

    public bool IsJumping { get; set; }
    /// <summary>The air jumps left.</summary>
    public int AvailableJumps { get; set; }
    /// <summary>True once the character left the ground by a jump (or was thrown up), until it lands.</summary>
    public bool HadJumped { get; set; }

    public event Action ToDoJustBeforeJump;

    protected float coyoteTimer;

    public virtual int JumpInputID => DA_InputType.Jump;
    public virtual int JumpHoldInputID => DA_InputType.JumpHold;
    public virtual int HorizontalInputId => DA_InputType.Horizontal;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (movement == null)
        {
            movement = controller.GetComponentInChildren<ControllerMovement>();
        }
        if (groundCheck == null)
        {
            groundCheck = controller.GetComponentInChildren<GroundCheck>();
        }
        if (gravity == null)
        {
            gravity = controller.GetComponentInChildren<GenericGravityHandler>();
        }
        if (anim == null)
        {
            anim = controller.GetComponentInChildren<ControllerAnimation>();
        }
        if (inputHandler == null)
        {
            inputHandler = controller.GetComponentInChildren<GenericInputHandler>();
        }
        if (inputBuffer == null)
        {
            inputBuffer = controller.GetComponentInChildren<InputBuffer>();
        }
    }

    public void OnAwake()
    {
        ResetAvailableJumps();
        if (groundCheck != null)
        {
            groundCheck.OnTouchGround += OnLanded;
            groundCheck.OnLeaveGround += OnNotGroundedAnymore;
        }
    }

    protected virtual void OnLanded()
    {
        ResetAvailableJumps();
        HadJumped = false;
        coyoteTimer = 0f;
    }

    public void ResetAvailableJumps()
    {
        AvailableJumps = maxAirJumps;
    }

    /// <summary>Starts the time during which a character that walked off the ground may still jump from it.</summary>
    public void OnNotGroundedAnymore()
    {
        if (!HadJumped)
        {
            coyoteTimer = coyoteTime;
        }
    }

    protected bool CanJumpFromGround => (groundCheck != null && groundCheck.IsGrounded) || coyoteTimer > 0f;

    public void RegisterJumpToInputBuffer(int inputType)
    {
        if (inputBuffer != null)
        {
            inputBuffer.PressInput(inputType);
        }
    }

    protected void RaiseJustBeforeJump()
    {
        ToDoJustBeforeJump?.Invoke();
    }

    public virtual bool IsJumpAbilityAvailable()
    {
        return true;
    }

    public virtual bool IsDoubleJumpAbilityAvailable()
    {
        return true;
    }

    /// <summary>
    /// Jumps when it may: jumpIndex picks the jump's data, animIndex its animation; force jumps even
    /// when no jump is left, dontConsume keeps the air jump. True when the jump was made.
    /// </summary>
    public abstract bool PerformJump(int jumpIndex = 0, int animIndex = 0, bool force = false, bool dontConsume = false);

    /// <summary>
    /// Jumps when the jump input is pressed; resetJumps gives the air jumps back first (a character
    /// hanging from something may jump as from the ground), force jumps whatever is left.
    /// </summary>
    public bool HandleShouldSimpleJump(bool resetJumps, bool force)
    {
        if (inputHandler == null || !inputHandler.GetInputValue(JumpInputID))
        {
            return false;
        }
        if (resetJumps)
        {
            ResetAvailableJumps();
        }
        return PerformJump(0, 0, force);
    }
}
