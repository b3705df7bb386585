using Magic.StateMachine;
using UnityEngine;

/// <summary>
/// Holds its character to a hook point: AttachHook sends it to the Hooked state and keeps it at
/// the point, without gravity, until ExitHook (a jump, or the hook letting go). A hook point (a
/// trigger with the hook point tag) catches the character when its body reaches it; the same
/// point catches it again only once the body has left it.
/// </summary>
public class HookManager : MagicBehavior, IOnFixedUpdate
{
    [StateName]
    public string hookedState = "Hooked";
    public StateMachine stateMachine;
    public ControllerMovement movement;
    public GenericGravityHandler gravity;
    public string hookPointTag = "Hook";

    private Transform hookPoint;
    private Transform lastReached;
    private GenericGravityHandler.GravityModifier gravityModifier;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        Transform root = controller.transform.root;
        if (stateMachine == null)
        {
            stateMachine = root.GetComponentInChildren<StateMachine>();
        }
        if (movement == null)
        {
            movement = root.GetComponentInChildren<ControllerMovement>();
        }
        if (gravity == null)
        {
            gravity = root.GetComponentInChildren<GenericGravityHandler>();
        }
    }

    public bool IsHookAttached()
    {
        return hookPoint != null;
    }

    /// <summary>Hooks the character to the point; false when its state machine refuses the Hooked state.</summary>
    public bool AttachHook(Transform point)
    {
        hookPoint = point;
        if (!stateMachine.TransitionTo(hookedState))
        {
            hookPoint = null;
            return false;
        }
        if (gravity != null && gravityModifier == null)
        {
            gravityModifier = gravity.AddGravityModifier(0f);
        }
        movement.SetMovement(Vector2.zero);
        return true;
    }

    public void ExitHook()
    {
        hookPoint = null;
        if (gravityModifier != null)
        {
            gravity.RemoveGravityModifier(gravityModifier);
            gravityModifier = null;
        }
    }

    public void OnFixedUpdate()
    {
        if (hookPoint == null)
        {
            if (gravityModifier != null)
            {
                ExitHook();
            }
            Transform reached = HookPointInReach();
            if (reached != null && reached != lastReached)
            {
                AttachHook(reached);
            }
            lastReached = reached;
            return;
        }
        movement.SetMovement(Vector2.zero);
        movement.InstantMoveTo(new Vector3(hookPoint.position.x, hookPoint.position.y, movement.GetPosition().z));
    }

    private Transform HookPointInReach()
    {
        Bounds bounds = movement.GetBounds();
        foreach (Collider2D col in Physics2D.OverlapBoxAll(bounds.center, bounds.size, 0f))
        {
            if (col.isTrigger && col.CompareTag(hookPointTag))
            {
                return col.transform;
            }
        }
        return null;
    }
}
