using UnityEngine;

/// <summary>
/// Tells whether its controller has a wall or a cliff right in front of it or behind it, from the
/// solid colliders beside its bounds, refreshed each frame. NoStickOnWall counts down the seconds
/// during which the controller must not stick to a wall.
/// </summary>
public class WallCheckController : MagicBehavior, IOnUpdate
{
    public ControllerMovement movement;
    public UturnHandler uturn;
    public ControllerAnimation anim;
    /// <summary>How far beside the bounds walls are looked for, and below them the ground for cliffs.</summary>
    public float checkDistance = 0.1f;
    public bool hasWallFrontAnim;
    public bool hasWallBackAnim;

    public virtual bool HasWallFront { get; set; }
    public virtual bool HasWallBack { get; set; }
    public virtual bool HasCliffFront { get; set; }
    public virtual bool HasCliffBack { get; set; }
    public virtual bool HasWallOrCliffFront => HasWallFront || HasCliffFront;
    public virtual float NoStickOnWall { get; set; }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (movement == null)
        {
            movement = controller.GetComponentInChildren<ControllerMovement>();
        }
        if (uturn == null)
        {
            uturn = controller.GetComponentInChildren<UturnHandler>();
        }
        if (anim == null)
        {
            anim = controller.GetComponentInChildren<ControllerAnimation>();
        }
    }

    public void OnUpdate()
    {
        RefreshWalls();
        RefreshNoStickOnWall();
    }

    protected void RefreshNoStickOnWall()
    {
        if (NoStickOnWall > 0f)
        {
            NoStickOnWall = Mathf.Max(0f, NoStickOnWall - Time.deltaTime);
        }
    }

    public virtual void RefreshWalls()
    {
        if (movement == null)
        {
            return;
        }
        Bounds bounds = movement.GetBounds();
        float facing = uturn != null ? uturn.GetSpriteDirection() : 1f;
        HasWallFront = IsSolid(SideBox(bounds, facing), false);
        HasWallBack = IsSolid(SideBox(bounds, -facing), false);
        HasCliffFront = !IsSolid(CliffBox(bounds, facing), true);
        HasCliffBack = !IsSolid(CliffBox(bounds, -facing), true);
        if (anim != null)
        {
            if (hasWallFrontAnim)
            {
                anim.SetBool(AnimToHashCode.wallFront, HasWallFront);
            }
            if (hasWallBackAnim)
            {
                anim.SetBool(AnimToHashCode.wallBack, HasWallBack);
            }
        }
    }

    private Bounds SideBox(Bounds bounds, float side)
    {
        float x = side > 0f ? bounds.max.x + checkDistance * 0.5f : bounds.min.x - checkDistance * 0.5f;
        return new Bounds(new Vector3(x, bounds.center.y, 0f), new Vector3(checkDistance, bounds.size.y * 0.8f, 0f));
    }

    private Bounds CliffBox(Bounds bounds, float side)
    {
        float x = side > 0f ? bounds.max.x + checkDistance * 0.5f : bounds.min.x - checkDistance * 0.5f;
        return new Bounds(new Vector3(x, bounds.min.y - checkDistance * 0.5f, 0f), new Vector3(checkDistance, checkDistance, 0f));
    }

    /// <summary>Whether a collider fills the box; a one-way platform is ground only, never a wall.</summary>
    private bool IsSolid(Bounds box, bool oneWayIsSolid)
    {
        foreach (Collider2D col in Physics2D.OverlapBoxAll(box.center, box.size, 0f))
        {
            if (!col.isTrigger && (oneWayIsSolid || !col.usedByEffector) && !movement.physicColComps.Contains(col) && col.GetComponentInParent<MagicCustomController>() != controller)
            {
                return true;
            }
        }
        return false;
    }
}
