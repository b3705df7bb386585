using Magic.StateMachine;
using UnityEngine;

/// <summary>
/// Lifts a character that reaches a ledge in the air onto it: when the bloc ahead of its feet is
/// ground with room above, lower than maxCornerHeight, it sends the state machine to the
/// CornerTrigger state, which moves the character onto the ledge's corner over duration seconds.
/// </summary>
public class CornerTriggerHandler : MagicBehavior, IOnFixedUpdate
{
    public float maxCornerHeight = 0.6f;
    public float duration = 0.12f;
    [StateName]
    public string cornerState = "CornerTrigger";
    [StateName]
    public string exitState = "NormalMovement";
    public StateMachine statemachine;
    public ControllerMovement movement;
    public PatternDetector pattern;
    public UturnHandler uturn;
    public GenericGravityHandler gravity;

    public bool PlayerIsAttacking { get; set; }
    /// <summary>The position the character is moved to; zero while no corner move runs.</summary>
    public Vector2 CurrentTarget { get; protected set; }

    protected Vector2 startPosition;
    protected float time;
    private GenericGravityHandler.GravityModifier gravityModifier;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        Transform root = controller.transform.root;
        if (statemachine == null)
        {
            statemachine = root.GetComponentInChildren<StateMachine>();
        }
        if (movement == null)
        {
            movement = root.GetComponentInChildren<ControllerMovement>();
        }
        if (pattern == null)
        {
            pattern = root.GetComponentInChildren<PatternDetector>();
        }
        if (uturn == null)
        {
            uturn = root.GetComponentInChildren<UturnHandler>();
        }
        if (gravity == null)
        {
            gravity = root.GetComponentInChildren<GenericGravityHandler>();
        }
    }

    /// <summary>A step up a corner starts only from the state it goes back to (the normal movement).</summary>
    protected virtual bool CanStartPatterCornerTrigger()
    {
        return statemachine == null || statemachine.IsStateActive(exitState);
    }

    /// <summary>True when the character may go up through a one-way platform to the target (ahead of it with playerDir).</summary>
    public virtual bool CanStartPassOneWay(Vector2 targetPosition, bool playerDir = true)
    {
        bool ahead = !playerDir || uturn == null || Mathf.Sign(targetPosition.x - movement.GetPosition().x) == uturn.GetSpriteDirection();
        return !PlayerIsAttacking && ahead && pattern.IsBlocNoneOrOneWay(targetPosition);
    }

    public void OnFixedUpdate()
    {
        if (CurrentTarget != Vector2.zero || pattern == null || uturn == null || PlayerIsAttacking || movement.GetIsGrounded()
            || statemachine.IsStateActive(cornerState) || !CanStartPatterCornerTrigger())
        {
            return;
        }
        if (!FindCorner(out Vector2 target))
        {
            return;
        }
        startPosition = movement.GetPosition();
        CurrentTarget = target;
        time = 0f;
        if (!statemachine.TransitionTo(cornerState))
        {
            CurrentTarget = Vector2.zero;
            return;
        }
        movement.SetMovement(Vector2.zero);
        movement.CanPerformNormalMovement--;
        if (gravity != null)
        {
            gravityModifier = gravity.AddGravityModifier(0f);
        }
    }

    /// <summary>Finds the top of the ledge just ahead of the feet; target is where the character's position must go to stand on it.</summary>
    private bool FindCorner(out Vector2 target)
    {
        target = Vector2.zero;
        Bounds bounds = movement.GetBounds();
        float facing = uturn.GetSpriteDirection();
        float x = (facing > 0f ? bounds.max.x : bounds.min.x) + facing * 0.05f;
        Vector2 feet = new Vector2(x, bounds.min.y + 0.02f);
        if (!pattern.IsBlocGround(feet))
        {
            return false;
        }
        for (float up = 0.1f; up <= maxCornerHeight; up += 0.05f)
        {
            Vector2 probe = feet + Vector2.up * up;
            if (pattern.IsBlocNoneOrOneWay(probe) && pattern.IsBlocNoneOrOneWay(probe + Vector2.up * bounds.size.y * 0.9f))
            {
                Vector2 position = movement.GetPosition();
                target = position + new Vector2(facing * (bounds.extents.x + 0.1f), up);
                return CanStartPassOneWay(target);
            }
        }
        return false;
    }

    /// <summary>Where the character is, from start to CurrentTarget, at progress (0..1) of the move.</summary>
    protected virtual Vector2 PositionAt(float progress)
    {
        return Vector2.Lerp(startPosition, CurrentTarget, progress);
    }

    public void FixedUpdateCornerHandling()
    {
        if (CurrentTarget == Vector2.zero)
        {
            return;
        }
        time += Time.fixedDeltaTime;
        Vector2 position = PositionAt(duration > 0f ? Mathf.Clamp01(time / duration) : 1f);
        movement.SetMovement(Vector2.zero);
        movement.InstantMoveTo(new Vector3(position.x, position.y, movement.GetPosition().z));
    }

    public void UpdateCornerHandling()
    {
        if (CurrentTarget != Vector2.zero && time >= duration)
        {
            StopCornerTriggerHandling(true, false);
            statemachine.TransitionTo(exitState);
        }
    }

    /// <summary>Ends the corner move; ended normally, the character stands still on the ledge unless it grabs the corner next.</summary>
    public void StopCornerTriggerHandling(bool exitNormally, bool nextStateIsGrabCorner)
    {
        if (CurrentTarget == Vector2.zero)
        {
            return;
        }
        CurrentTarget = Vector2.zero;
        movement.CanPerformNormalMovement++;
        if (gravityModifier != null)
        {
            gravity.RemoveGravityModifier(gravityModifier);
            gravityModifier = null;
        }
        if (exitNormally && !nextStateIsGrabCorner)
        {
            movement.SetMovement(Vector2.zero);
        }
    }
}
