/*
 * Jump handler for the player. It reads jump inputs and ability unlocks from the game's own tables
 * and links to the melee fight component. A successful jump cancels every running attack, and
 * jumps are refused while an attack is in progress. Each fixed step sends vertical speed to the
 * animator and restores the jump count if the player is grounded with none left and not jumping.
 */
using Magic;
using Magic.Audio;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

public class DAJumpHandler : ClassicJumpHandler
{
    public PlayerMeleeFightComponent fight;

    /// <summary>
    /// Hashed once, so each fixed step avoids hashing the string.
    /// </summary>
    private int animSpeedYParam = Animator.StringToHash("SpeedY");

    public override int JumpInputID => DA_InputType.Jump;

    public override int JumpHoldInputID => DA_InputType.JumpHold;

    public override int HorizontalInputId => DA_InputType.Horizontal;

    public override bool IsJumpAbilityAvailable()
    {
        return GlobalAbilitySet<UnrulyAbilitySet>.IsAbilityAvailable((int)UnrulyAbilitySet.Jump);
    }
    public override bool IsDoubleJumpAbilityAvailable()
    {
        return GlobalAbilitySet<UnrulyAbilitySet>.IsAbilityAvailable((int)UnrulyAbilitySet.DoubleJump);
    }
    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
 
        if (fight == null)
        {
            fight = transform.root.GetComponentInChildren<PlayerMeleeFightComponent>();
        }
    }

    public override bool PerformJump(int jumpIndex = 0, int animIndex = 0, bool force = false, bool dontConsume = false)
    {
        bool performed = base.PerformJump(jumpIndex, animIndex, force, dontConsume);

        // Attacks are stopped only when the base jump actually happened and a fight component is
        // linked.
        if (performed && fight)
        {
            fight.StopAllAttacks();
        }

        return performed;
    }

    public override bool HandleShouldJumpOrWallJump(WallCheckController wallCheckController, UturnHandler uturn , Magic.StateMachine.StateMachine stateM)
    {
        // The attack check comes first, so the base logic is not evaluated during an attack.
        return !fight.IsInAtk && base.HandleShouldJumpOrWallJump(wallCheckController, uturn, stateM);
    }

    public void SecurityNoJump()
    {
        // Restores jumps for the case where the player stands on the ground with zero jumps left
        // and no jump running.
        if(groundCheck.IsGrounded && AvailableJumps == 0 && !IsJumping)
        {
            ResetAvailableJumps();
        }
    }

    public override void FixedUpdateCurrentJumpAndBehaviors()
    {
        base.FixedUpdateCurrentJumpAndBehaviors();

        anim.SetFloat(animSpeedYParam, movement.Velocity.y);

        SecurityNoJump();
    }
}
