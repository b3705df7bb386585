/*
 * Handles clinging to a wall through a state machine. StartStickOnWallIfNecessary checks the entry
 * conditions and moves to stickState. UpdateStickOnWall handles jumps and exits, and
 * FixedUpdateStickOnWall drives the slide. ExitStickOnWall undoes the entry: it clears
 * IsHandlingWall, removes the gravity modifier added on entry and resets the animator bool, so it
 * must run whenever the stick state is left.
 */
using Magic.StateMachine;
using UnityEngine;

/// <summary>
/// Lets a character falling against a wall, while pushing toward it, cling to the wall and slide
/// down it at slideSpeed; a jump from there is a wall jump, and it lets go when the wall ends,
/// the ground is reached or the stick pushes away.
/// </summary>
public class StickOnWallHandler : MagicBehavior
{
    /// <summary>
    /// Hashed once, so setting the animator bool needs no string lookup.
    /// </summary>
    private static readonly int stickParam = Animator.StringToHash("isStickOnWall");

    public float slideSpeed = 2f;
    [StateName]
    public string stickState = "StickOnWall";
    [StateName]
    public string exitState = "NormalMovement";
    public StateMachine stateMachine;
    public ControllerMovement movement;
    public WallCheckController wallCheck;
    public UturnHandler uturn;
    public GenericInputHandler inputHandler;
    public ClassicJumpHandler jump;
    public GenericGravityHandler gravity;
    public ControllerAnimation anim;

    public bool IsHandlingWall { get; private set; }

    private GenericGravityHandler.GravityModifier gravityModifier;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        // Searched from the root, so components on the controller's siblings are found too.
        Transform root = controller.transform.root;
        if (stateMachine == null)
        {
            stateMachine = root.GetComponentInChildren<StateMachine>();
        }
        if (movement == null)
        {
            movement = root.GetComponentInChildren<ControllerMovement>();
        }
        if (wallCheck == null)
        {
            wallCheck = root.GetComponentInChildren<WallCheckController>();
        }
        if (uturn == null)
        {
            uturn = root.GetComponentInChildren<UturnHandler>();
        }
        if (inputHandler == null)
        {
            inputHandler = root.GetComponentInChildren<GenericInputHandler>();
        }
        if (jump == null)
        {
            jump = root.GetComponentInChildren<ClassicJumpHandler>();
        }
        if (gravity == null)
        {
            gravity = root.GetComponentInChildren<GenericGravityHandler>();
        }
        if (anim == null)
        {
            anim = root.GetComponentInChildren<ControllerAnimation>();
        }
    }

    private float TowardWallInput()
    {
        // Positive when the stick points the way the sprite faces; for example, input -1 while
        // facing -1 gives 1.
        return inputHandler != null ? inputHandler.GetAxisInputValue((int)GenericInputHandler.AxisType.Horizontal) * uturn.GetSpriteDirection() : 0f;
    }

    public void StartStickOnWallIfNecessary()
    {
        // Entry needs a free airborne character, not moving upward, with a wall ahead, no
        // NoStickOnWall time left and a push toward the wall above 0.1.
        if (IsHandlingWall || wallCheck == null || uturn == null || movement.GetIsGrounded() || wallCheck.NoStickOnWall > 0f
            || !wallCheck.HasWallFront || movement.Velocity.y > 0f || TowardWallInput() <= 0.1f)
        {
            return;
        }
        // The state is taken only when the machine accepts the transition.
        if (stateMachine.TransitionTo(stickState))
        {
            IsHandlingWall = true;
            if (jump != null)
            {
                jump.IsJumping = false;
                // Jumps are restored so that a jump from the wall is available.
                jump.ResetAvailableJumps();
            }
            if (gravity != null)
            {
                // The returned modifier is kept so that ExitStickOnWall removes exactly this one.
                gravityModifier = gravity.AddGravityModifier(0f);
            }
            // Velocity is zeroed on entry, so the character stops before the fixed update starts
            // the slide.
            movement.SetMovement(Vector2.zero);
            if (anim != null)
            {
                anim.SetBool(stickParam, true);
            }
        }
    }

    public void UpdateStickOnWall()
    {
        // A jump or wall jump has priority; when one happens, the exit checks are skipped for that
        // frame.
        if (jump != null && jump.HandleShouldJumpOrWallJump(wallCheck, uturn, stateMachine))
        {
            return;
        }
        // Entry needs a push above 0.1 but exit needs one below -0.1, so letting go of the stick
        // keeps the cling.
        if (!wallCheck.HasWallFront || movement.GetIsGrounded() || TowardWallInput() < -0.1f)
        {
            stateMachine.TransitionTo(exitState);
        }
    }

    public void FixedUpdateStickOnWall()
    {
        // Sets a fixed downward velocity on every physics step: a slideSpeed of 2 slides 2 units
        // per second.
        movement.SetMovement(new Vector2(0f, -slideSpeed));
    }

    public void ExitStickOnWall()
    {
        IsHandlingWall = false;
        // The null check lets ExitStickOnWall run again, or run without gravity, without removing
        // anything twice.
        if (gravityModifier != null)
        {
            gravity.RemoveGravityModifier(gravityModifier);
            gravityModifier = null;
        }
        if (anim != null)
        {
            anim.SetBool(stickParam, false);
        }
    }
}
