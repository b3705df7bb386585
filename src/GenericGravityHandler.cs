using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pulls its controller down each fixed step while it is in the air: the vertical velocity grows
/// by gravity times the gravity modifiers, down to maxFallSpeed, and stops on the ground.
/// </summary>
public class GenericGravityHandler : MagicBehavior, IOnFixedUpdate
{
    public class GravityModifier
    {
        public float ratio;
    }

    public float gravity = 40f;
    public float maxFallSpeed = 25f;
    public ControllerMovement movement;
    public GroundCheck groundCheck;

    public bool ShouldApplyGravity { get; set; } = true;

    private readonly List<GravityModifier> modifiers = new List<GravityModifier>();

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
    }

    public GravityModifier AddGravityModifier(float ratio)
    {
        GravityModifier modifier = new GravityModifier { ratio = ratio };
        modifiers.Add(modifier);
        return modifier;
    }

    public void RemoveGravityModifier(GravityModifier modifier)
    {
        modifiers.Remove(modifier);
    }

    /// <summary>Removes a modifier of the given ratio; with no ratio given, the last modifier added.</summary>
    public void RemoveGravityModifier(float? ratio = null)
    {
        int index = ratio.HasValue ? modifiers.FindLastIndex(m => m.ratio == ratio.Value) : modifiers.Count - 1;
        if (index >= 0)
        {
            modifiers.RemoveAt(index);
        }
    }

    public void OnFixedUpdate()
    {
        if (!ShouldApplyGravity || movement == null)
        {
            return;
        }
        if (groundCheck != null && groundCheck.IsGrounded && movement.Velocity.y <= 0f)
        {
            movement.SetVerticalMovement(0f);
            return;
        }
        float ratio = 1f;
        foreach (GravityModifier modifier in modifiers)
        {
            ratio *= modifier.ratio;
        }
        float y = Mathf.Max(movement.Velocity.y - gravity * ratio * Time.fixedDeltaTime, -maxFallSpeed);
        movement.SetVerticalMovement(y);
    }
}
