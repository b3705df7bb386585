/*
 * InitRoaming must run before RoamingFixedUpdate, since it fixes the origin and picks the first
 * target. Each physics step either counts down a pause while holding still, or steers toward the
 * target at roamSpeed and asks the UturnHandler to face that way. Arriving starts a pause, and the
 * end of the pause picks the next point.
 */
using UnityEngine;

/// <summary>
/// The patrol of a flying enemy: it flies to random points within roamRadius of where it started
/// roaming, pausing waitAtPoint seconds at each.
/// </summary>
public class FlyRoamingHandler : MagicBehavior
{
    public float roamRadius = 3f;
    public float roamSpeed = 2f;
    public float waitAtPoint = 1f;
    public ControllerMovement movement;
    public UturnHandler uturn;

    private Vector2 origin;
    private Vector2 target;
    private float waitTimer;
    private bool initialised;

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
    }

    /// <summary>Roams around the first place it roamed from; each new roaming picks a new point.</summary>
    public void InitRoaming()
    {
        if (!initialised)
        {
            origin = movement.GetControllerCenter();
            initialised = true;
        }
        PickTarget();
    }

    private void PickTarget()
    {
        // The angle is drawn in radians, from 0 to 2π.
        float angle = Random.Range(0f, 360f * Mathf.Deg2Rad);
        // The distance is drawn uniformly, so points fall more densely near the origin than toward
        // the rim.
        target = origin + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * Random.Range(0f, roamRadius);
        waitTimer = 0f;
    }

    public void RoamingFixedUpdate()
    {
        if (waitTimer > 0f)
        {
            waitTimer -= Time.fixedDeltaTime;
            movement.NormalMovement(0f, 0f);
            if (waitTimer <= 0f)
            {
                PickTarget();
            }
            return;
        }
        Vector2 toTarget = target - (Vector2)movement.GetControllerCenter();
        // Arrival means the target is within one step's travel: at roamSpeed 2 and a fixed step of
        // 0.02 s, that is within 0.04 units.
        if (toTarget.magnitude <= roamSpeed * Time.fixedDeltaTime)
        {
            // The floor of one step keeps the timer positive when waitAtPoint is zero, so the
            // waiting branch still runs once before the next target is picked.
            waitTimer = Mathf.Max(waitAtPoint, Time.fixedDeltaTime);
            movement.NormalMovement(0f, 0f);
            return;
        }
        Vector2 direction = toTarget.normalized;
        movement.NormalMovement(direction.x, direction.y, roamSpeed, roamSpeed);
        if (uturn != null)
        {
            uturn.MeshDirectionChoose(direction.x, direction.y, movement.Velocity.x, false);
        }
    }
}
