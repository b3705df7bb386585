using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves its controller's transform each fixed step: the wanted velocity of NormalMovement (or
/// the one set), the movements added for this step and the instant ones. A velocity asked for
/// holds for that step only: in a step where nothing asks, the speed NormalMovement drives eases
/// to rest through the data's inertia (at once while inertia is off). The controller's shape
/// is the union of its physic colliders' bounds (the transform's position when it has none).
/// </summary>
public abstract class ControllerMovement : MagicBehavior, IOnFixedUpdate
{
    public enum MoveType
    {
        Translate,
        Velocity
    }

    [Serializable] public class Couple : FlagDataCouple<ControllerMovementData> { }
    [Serializable] public class CustomFlagToData : FlagToDataList<ControllerMovementData, Couple> { }
    public CustomFlagToData allData = new CustomFlagToData();

    public List<Collider2D> physicColComps = new List<Collider2D>();
    public GroundCheck groundCheck;

    public MoveType CurrentMoveType { get; set; } = MoveType.Translate;
    public Vector2 Velocity { get; set; }
    /// <summary>The movement, in units per second, added for the next fixed step only.</summary>
    public Vector2 NextMovementToAdd { get; protected set; }
    /// <summary>While true, the velocity eases toward the wanted one; while false it takes it at once.</summary>
    public bool IntertiaActive { get; set; } = true;
    /// <summary>NormalMovement moves the controller only while this is not below zero; behaviours that take the movement over lower it and raise it back.</summary>
    public int CanPerformNormalMovement { get; set; }

    private Vector2 instantMovement;
    private bool velocityAsked;
    private readonly Vector2[] lastMoves = new Vector2[5];
    private int lastMoveIndex;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (allData.DefaultData == null)
        {
            allData.SetDefaultData(ScriptableObject.CreateInstance<ControllerMovementData>());
        }
        if (groundCheck == null)
        {
            groundCheck = controller.GetComponentInChildren<GroundCheck>();
        }
        if (physicColComps.Count == 0)
        {
            foreach (Collider2D col in controller.GetComponentsInChildren<Collider2D>())
            {
                if (!col.isTrigger)
                {
                    physicColComps.Add(col);
                }
            }
        }
    }

    protected virtual float SpeedMultiplier => 1f;

    /// <summary>
    /// Asks for a movement in the direction of the input (-1..1 on each axis) at the data's speed,
    /// or at the override speeds when they are not negative.
    /// </summary>
    public virtual void NormalMovement(float horizontal, float vertical, float overrideSpeedX = -1f, float overrideSpeedY = -1f)
    {
        if (CanPerformNormalMovement < 0)
        {
            return;
        }
        float speedX = (overrideSpeedX >= 0f ? overrideSpeedX : allData.CurrentData.speedXHandle.GetValue(controller)) * SpeedMultiplier;
        float speedY = (overrideSpeedY >= 0f ? overrideSpeedY : allData.CurrentData.speedYHandle.GetValue(controller)) * SpeedMultiplier;
        Vector2 wanted = new Vector2(horizontal * speedX, UsesVerticalInput ? vertical * speedY : Velocity.y);
        if (IntertiaActive && allData.CurrentData.acceleration > 0f)
        {
            float step = allData.CurrentData.acceleration * Time.fixedDeltaTime;
            wanted.x = MoveTowards(Velocity.x, wanted.x, step);
            if (UsesVerticalInput)
            {
                wanted.y = MoveTowards(Velocity.y, wanted.y, step);
            }
        }
        Velocity = wanted;
        velocityAsked = true;
    }

    private static float MoveTowards(float current, float target, float maxDelta)
    {
        return Mathf.Abs(target - current) <= maxDelta ? target : current + Mathf.Sign(target - current) * maxDelta;
    }

    /// <summary>True when NormalMovement drives the vertical speed too (flying), false when gravity does.</summary>
    protected virtual bool UsesVerticalInput => false;

    public void AddMovement(Vector2 movement)
    {
        NextMovementToAdd += movement;
    }

    /// <summary>Moves by the given distance in the next fixed step, whatever the step's length.</summary>
    public void AddInstantMovement(Vector2 movement)
    {
        instantMovement += movement;
    }

    public void SetMovement(Vector2 movement)
    {
        Velocity = movement;
        velocityAsked = true;
    }

    public void SetVerticalMovement(float y)
    {
        Velocity = new Vector2(Velocity.x, y);
    }

    public void ResetMovementVector()
    {
        NextMovementToAdd = Vector2.zero;
        instantMovement = Vector2.zero;
    }

    public void Translate(Vector2 movement)
    {
        controller.transform.position += (Vector3)movement;
    }

    public void InstantMoveTo(Vector3 position)
    {
        controller.transform.position = position;
    }

    public void TeleportTo(Vector3 position)
    {
        ResetMovementVector();
        Velocity = Vector2.zero;
        controller.transform.position = position;
    }

    public Vector3 GetTransformPosition()
    {
        return controller.transform.position;
    }

    public Vector3 GetPosition()
    {
        return controller.transform.position;
    }

    public virtual bool GetIsGrounded()
    {
        return groundCheck != null && groundCheck.IsGrounded;
    }

    /// <summary>True while the controller stands upside down on a roof (its up turned down).</summary>
    public bool WalkOnRoof()
    {
        return controller.transform.up.y < 0f;
    }

    public virtual void OnFixedUpdate()
    {
        ApplyCurrentFrameMove();
    }

    /// <summary>Moves the controller by this step's velocity, added and instant movements, then clears the added ones.</summary>
    protected void ApplyCurrentFrameMove()
    {
        float dt = Time.fixedDeltaTime;
        if (!velocityAsked)
        {
            float step = IntertiaActive && allData.CurrentData.acceleration > 0f ? allData.CurrentData.acceleration * dt : float.MaxValue;
            Velocity = new Vector2(MoveTowards(Velocity.x, 0f, step), UsesVerticalInput ? MoveTowards(Velocity.y, 0f, step) : Velocity.y);
        }
        velocityAsked = false;
        Vector2 move = (Velocity + NextMovementToAdd) * dt + instantMovement;
        NextMovementToAdd = Vector2.zero;
        instantMovement = Vector2.zero;
        move = StopAtSolids(move);
        lastMoves[lastMoveIndex] = move;
        lastMoveIndex = (lastMoveIndex + 1) % lastMoves.Length;
        if (move != Vector2.zero)
        {
            controller.transform.position += (Vector3)move;
        }
    }

    /// <summary>
    /// The move cut where the controller's shape would enter a solid collider: sideways at a wall,
    /// upward at a ceiling. One-way platforms, triggers and other characters' bodies let it pass;
    /// the ground below is the ground check's.
    /// </summary>
    private Vector2 StopAtSolids(Vector2 move)
    {
        Bounds bounds = GetBounds();
        if (bounds.size.x <= 0f || bounds.size.y <= 0f)
        {
            return move;
        }
        const float skin = 0.01f;
        if (move.x != 0f)
        {
            Vector2 center = new Vector2(bounds.center.x + move.x, bounds.center.y + skin);
            foreach (Collider2D col in Physics2D.OverlapBoxAll(center, new Vector2(bounds.size.x, bounds.size.y - 2f * skin), 0f))
            {
                if (!IsSolidFor(col))
                {
                    continue;
                }
                if (move.x > 0f && col.bounds.min.x >= bounds.max.x - skin)
                {
                    move.x = Mathf.Min(move.x, Mathf.Max(0f, col.bounds.min.x - bounds.max.x));
                }
                else if (move.x < 0f && col.bounds.max.x <= bounds.min.x + skin)
                {
                    move.x = Mathf.Max(move.x, Mathf.Min(0f, col.bounds.max.x - bounds.min.x));
                }
            }
            bounds.center += new Vector3(move.x, 0f, 0f);
        }
        if (move.y > 0f)
        {
            Vector2 center = new Vector2(bounds.center.x, bounds.center.y + move.y);
            foreach (Collider2D col in Physics2D.OverlapBoxAll(center, new Vector2(bounds.size.x - 2f * skin, bounds.size.y), 0f))
            {
                if (IsSolidFor(col) && col.bounds.min.y >= bounds.max.y - skin)
                {
                    move.y = Mathf.Min(move.y, Mathf.Max(0f, col.bounds.min.y - bounds.max.y));
                }
            }
        }
        return move;
    }

    private bool IsSolidFor(Collider2D col)
    {
        if (col.isTrigger || col.usedByEffector || physicColComps.Contains(col))
        {
            return false;
        }
        MagicCustomController owner = col.GetComponentInParent<MagicCustomController>();
        return owner == null || (owner != controller && owner.GetComponentInChildren<ControllerMovement>() == null);
    }

    /// <summary>The mean of the moves of the last fixed steps, in units per step.</summary>
    public Vector2 GetAvrLastMove()
    {
        Vector2 sum = Vector2.zero;
        foreach (Vector2 move in lastMoves)
        {
            sum += move;
        }
        return sum / lastMoves.Length;
    }

    public Bounds GetBounds()
    {
        Bounds bounds = new Bounds(controller.transform.position, Vector3.zero);
        bool first = true;
        foreach (Collider2D col in physicColComps)
        {
            if (col == null || !col.enabled)
            {
                continue;
            }
            if (first)
            {
                bounds = col.bounds;
                first = false;
            }
            else
            {
                bounds.Encapsulate(col.bounds);
            }
        }
        return bounds;
    }

    public Vector3 GetControllerCenter()
    {
        return GetBounds().center;
    }

    public Vector3 GetControllerBottom()
    {
        Bounds b = GetBounds();
        return new Vector3(b.center.x, b.min.y, controller.transform.position.z);
    }

    public Vector3 GetControllerCenterBottom()
    {
        return GetControllerBottom();
    }

    public Vector3 GetControllerTop(bool center = true)
    {
        Bounds b = GetBounds();
        return new Vector3(center ? b.center.x : controller.transform.position.x, b.max.y, controller.transform.position.z);
    }

    public Vector3 GetControllerLeftBottom()
    {
        Bounds b = GetBounds();
        return new Vector3(b.min.x, b.min.y, controller.transform.position.z);
    }

    public Vector3 GetControllerRightBottom()
    {
        Bounds b = GetBounds();
        return new Vector3(b.max.x, b.min.y, controller.transform.position.z);
    }

    private float FrontX(UturnHandler uturn, bool front)
    {
        Bounds b = GetBounds();
        bool right = uturn == null || uturn.GetSpriteDirection() >= 0;
        return right == front ? b.max.x : b.min.x;
    }

    public Vector3 GetControllerBottomFront(UturnHandler uturn)
    {
        return new Vector3(FrontX(uturn, true), GetBounds().min.y, controller.transform.position.z);
    }

    public Vector3 GetControllerBottomBack(UturnHandler uturn)
    {
        return new Vector3(FrontX(uturn, false), GetBounds().min.y, controller.transform.position.z);
    }

    public Vector3 GetControllerCenterFront(UturnHandler uturn)
    {
        return new Vector3(FrontX(uturn, true), GetBounds().center.y, controller.transform.position.z);
    }

    public Vector3 GetControllerTopFront(UturnHandler uturn)
    {
        return new Vector3(FrontX(uturn, true), GetBounds().max.y, controller.transform.position.z);
    }
}
