using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the solid colliders right under its controller's feet each fixed step, and tells when the
/// controller touches or leaves the ground. A controller that lands is set on top of the ground.
/// </summary>
public class GroundCheck : MagicBehavior, IOnFixedUpdate
{
    public class ColliderInfo
    {
        public Collider2D col;
        public Vector2 point;
    }

    /// <summary>
    /// The one-way platforms (colliders used by an effector) under the feet; a platform can be
    /// ignored for a time so the character falls through it.
    /// </summary>
    public class OneWayPlatforms
    {
        public readonly List<ColliderInfo> allPlatforms = new List<ColliderInfo>();
        private readonly Dictionary<Collider2D, float> ignoredUntil = new Dictionary<Collider2D, float>();

        public void ForceIgnore(Collider2D col, float duration = 0.5f)
        {
            ignoredUntil[col] = Time.time + duration;
            allPlatforms.RemoveAll(info => info.col == col);
        }

        public bool IsIgnored(Collider2D col)
        {
            return ignoredUntil.TryGetValue(col, out float until) && Time.time < until;
        }

        /// <summary>True once the time a platform was ignored for has run out.</summary>
        public bool IgnoreEnded(Collider2D col)
        {
            return ignoredUntil.TryGetValue(col, out float until) && Time.time >= until && ignoredUntil.Remove(col);
        }
    }

    public readonly OneWayPlatforms oneWayCol = new OneWayPlatforms();
    /// <summary>How far below a one-way platform's top the feet may be and still land on it.</summary>
    public float oneWayTolerance = 0.2f;

    /// <summary>How far under the feet the ground is looked for.</summary>
    public float checkDistance = 0.05f;
    public ControllerMovement controllerMovement;
    public JumpController jumpManager;
    /// <summary>Colliders that are no ground; a one-way platform dropped through is kept out while it is ignored.</summary>
    public List<Collider2D> ExcludeList = new List<Collider2D>();

    public bool IsGrounded { get; private set; }
    public Collider2D lastHitCollider { get; private set; }

    public event Action OnTouchGround;
    public event Action OnLeaveGround;

    private readonly List<ColliderInfo> colliders = new List<ColliderInfo>();

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (controllerMovement == null)
        {
            controllerMovement = controller.GetComponentInChildren<ControllerMovement>();
        }
        if (jumpManager == null)
        {
            jumpManager = controller.GetComponentInChildren<JumpController>();
        }
    }

    public List<ColliderInfo> GetAllColliders()
    {
        return colliders;
    }

    public void OnFixedUpdate()
    {
        bool wasGrounded = IsGrounded;
        Refresh();
        if (IsGrounded != wasGrounded)
        {
            SendIsGrounded();
        }
    }

    /// <summary>Raises OnTouchGround or OnLeaveGround for the state the controller is in now.</summary>
    public void SendIsGrounded()
    {
        if (IsGrounded)
        {
            OnTouchGround?.Invoke();
        }
        else
        {
            OnLeaveGround?.Invoke();
        }
    }

    private void Refresh()
    {
        colliders.Clear();
        oneWayCol.allPlatforms.Clear();
        ExcludeList.RemoveAll(oneWayCol.IgnoreEnded);
        if (controllerMovement == null)
        {
            IsGrounded = false;
            return;
        }
        Bounds bounds = controllerMovement.GetBounds();
        Vector2 center = new Vector2(bounds.center.x, bounds.min.y - checkDistance * 0.5f);
        Vector2 size = new Vector2(Mathf.Max(bounds.size.x * 0.9f, 0.01f), checkDistance);
        float groundTop = float.NegativeInfinity;
        foreach (Collider2D col in Physics2D.OverlapBoxAll(center, size, 0f))
        {
            MagicCustomController owner = col.GetComponentInParent<MagicCustomController>();
            // Characters pass through each other: another character's body is no ground.
            if (col.isTrigger || ExcludeList.Contains(col) || controllerMovement.physicColComps.Contains(col)
                || owner == controller || (owner != null && owner.GetComponentInChildren<ControllerMovement>() != null))
            {
                continue;
            }
            ColliderInfo info = new ColliderInfo { col = col, point = new Vector2(bounds.center.x, col.bounds.max.y) };
            if (col.usedByEffector)
            {
                if (oneWayCol.IsIgnored(col) || bounds.min.y < col.bounds.max.y - oneWayTolerance)
                {
                    continue;
                }
                oneWayCol.allPlatforms.Add(info);
            }
            colliders.Add(info);
            if (col.bounds.max.y > groundTop)
            {
                groundTop = col.bounds.max.y;
                lastHitCollider = col;
            }
        }
        IsGrounded = colliders.Count > 0 && controllerMovement.Velocity.y <= 0f;
        if (IsGrounded && bounds.min.y < groundTop)
        {
            controllerMovement.Translate(new Vector2(0f, groundTop - bounds.min.y));
        }
    }
}
