/*
 * Caches Animator.StringToHash results for the parameter names that the game drives, so callers
 * pass ints instead of hashing strings. Until Init runs, every field holds 0, so Init must be
 * called before any animator call uses them.
 */
using UnityEngine;

/// <summary>
/// The hashes of the animator parameters that the game sets, each named as its parameter; they
/// are filled by Init.
/// </summary>
public static class AnimToHashCode
{
    public static int desiredSpeedX;
    public static int attackSpeed;
    public static int shoot;
    public static int wallFront;
    public static int wallBack;
    public static int ritualIndex;
    public static int playRitual;
    public static int performAttack;
    public static int isGrounded;
    public static int idleTypeIndex;
    public static int hit;
    public static int followTarget;
    public static int dash;
    public static int canExitRitual;
    public static int attackSetIndex;

    public static void Init()
    {
        // Each hashed string is the field's own name through nameof, so renaming a field changes
        // the hash, and the name must match the Animator's parameter name exactly, case included.
        desiredSpeedX = Animator.StringToHash(nameof(desiredSpeedX));
        attackSpeed = Animator.StringToHash(nameof(attackSpeed));
        shoot = Animator.StringToHash(nameof(shoot));
        wallFront = Animator.StringToHash(nameof(wallFront));
        wallBack = Animator.StringToHash(nameof(wallBack));
        ritualIndex = Animator.StringToHash(nameof(ritualIndex));
        playRitual = Animator.StringToHash(nameof(playRitual));
        performAttack = Animator.StringToHash(nameof(performAttack));
        isGrounded = Animator.StringToHash(nameof(isGrounded));
        idleTypeIndex = Animator.StringToHash(nameof(idleTypeIndex));
        hit = Animator.StringToHash(nameof(hit));
        followTarget = Animator.StringToHash(nameof(followTarget));
        dash = Animator.StringToHash(nameof(dash));
        canExitRitual = Animator.StringToHash(nameof(canExitRitual));
        attackSetIndex = Animator.StringToHash(nameof(attackSetIndex));
    }
}
