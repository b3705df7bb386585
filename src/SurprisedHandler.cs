/*
 * StartSuprise stores an end time in endTime, stops horizontal motion, turns toward the detected
 * target and plays the animation. Callers then poll IsSurpriseFinished, which only compares
 * Time.time with that stored end.
 */
using UnityEngine;

/// <summary>
/// The reaction of an enemy that has just seen a player: it turns toward the player and plays its
/// surprise animation for the surprise's duration. A surprise type picks one of the
/// surpriseTypes (animation and duration); -1 is the default one.
/// </summary>
public class SurprisedHandler : MagicBehavior
{
    [System.Serializable]
    public class Surprise
    {
        public string animationState = "Surprised";
        public float duration = 0.6f;
    }

    public Surprise defaultSurprise = new Surprise();
    public Surprise[] surpriseTypes = new Surprise[0];
    public ControllerAnimation anim;
    public UturnHandler uturn;
    public PlayerDetectorBehavior playerDetector;
    public ControllerMovement movement;

    private float endTime;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (anim == null)
        {
            anim = controller.GetComponentInChildren<ControllerAnimation>();
        }
        if (uturn == null)
        {
            uturn = controller.GetComponentInChildren<UturnHandler>();
        }
        if (playerDetector == null)
        {
            playerDetector = controller.GetComponentInChildren<PlayerDetectorBehavior>();
        }
        if (movement == null)
        {
            movement = controller.GetComponentInChildren<ControllerMovement>();
        }
    }

    public void StartSuprise(int suddenType)
    {
        // Any index outside surpriseTypes, such as -1, or 3 with three types, falls back to
        // defaultSurprise.
        Surprise surprise = suddenType >= 0 && suddenType < surpriseTypes.Length ? surpriseTypes[suddenType] : defaultSurprise;
        // Scaled game time: starting at Time.time 10 with duration 0.6 ends at 10.6.
        endTime = Time.time + surprise.duration;
        if (movement != null)
        {
            // Vertical velocity is kept, so an airborne enemy keeps falling.
            movement.SetMovement(new Vector2(0f, movement.Velocity.y));
        }
        if (uturn != null && playerDetector != null && playerDetector.CurrentTarget != null)
        {
            float side = playerDetector.CurrentTarget.Transform.position.x - controller.transform.position.x;
            // Target at x 3, self at x 5: side is -2, so a right-facing enemy turns. A target at
            // the same x causes no turn.
            if (side != 0f && Mathf.Sign(side) != uturn.GetSpriteDirection())
            {
                // Passing true turns at once instead of waiting uturnDuration.
                uturn.FlipCharacter(true);
            }
        }
        if (anim != null && !string.IsNullOrEmpty(surprise.animationState))
        {
            anim.PlayAnim(surprise.animationState, 0);
        }
    }

    public bool IsSurpriseFinished()
    {
        // Before any start endTime is 0, so this reports finished.
        return Time.time >= endTime;
    }
}
