using UnityEngine;

/// <summary>
/// The patrol of a ground enemy: it walks ahead at roamSpeed and, at a wall or a cliff, stops for
/// waitAtTurn seconds and turns round.
/// </summary>
public class GroundRoamingHandler : MagicBehavior
{
    public float roamSpeed = 2f;
    public float waitAtTurn = 1f;
    public bool canBeSurprised = true;
    public ControllerMovement movement;
    public WallCheckController walls;
    public UturnHandler uturn;
    public ControllerAnimation anim;

    private float waitTimer;

    /// <summary>False while the enemy turns round: it does not notice a player then.</summary>
    public bool CanChangeToSurprisedState => canBeSurprised && (uturn == null || !uturn.IsPerformingUturn());

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (movement == null)
        {
            movement = controller.GetComponentInChildren<ControllerMovement>();
        }
        if (walls == null)
        {
            walls = controller.GetComponentInChildren<WallCheckController>();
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

    /// <summary>Starts the patrol, standing still first for waitAtTurn seconds when startWaiting.</summary>
    public void InitRoaming(bool startWaiting)
    {
        waitTimer = startWaiting ? waitAtTurn : 0f;
    }

    public void RoamingFixedUpdate()
    {
        float facing = uturn != null ? uturn.GetSpriteDirection() : 1f;
        if (waitTimer > 0f)
        {
            waitTimer -= Time.fixedDeltaTime;
            movement.NormalMovement(0f, 0f);
            if (waitTimer <= 0f && uturn != null)
            {
                uturn.FlipCharacter(true);
            }
            SetSpeedParam(0f);
            return;
        }
        if (walls != null && walls.HasWallOrCliffFront && movement.GetIsGrounded())
        {
            waitTimer = Mathf.Max(waitAtTurn, Time.fixedDeltaTime);
            movement.NormalMovement(0f, 0f);
            SetSpeedParam(0f);
            return;
        }
        movement.NormalMovement(facing, 0f, roamSpeed);
        SetSpeedParam(1f);
    }

    private void SetSpeedParam(float value)
    {
        if (anim != null)
        {
            anim.SetFloat(AnimToHashCode.desiredSpeedX, value);
        }
    }
}
