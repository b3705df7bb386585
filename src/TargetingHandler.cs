/*
 * On each OnUpdate, gets the controllers of targetType within range from
 * RegisterControllerHandler, skips itself and the dead, and stores the lowest-scoring one in
 * BestTarget, or null when none is left.
 */
using UnityEngine;

/// <summary>
/// Keeps the best target of its controller each frame: the nearest controller of targetType
/// within range, a target ahead of the facing counting as half as far.
/// </summary>
public class TargetingHandler : MagicBehavior, IOnUpdate
{
    public class Target
    {
        public MagicCustomController objectTarget;

        public Vector3 GetTargetCenter()
        {
            // Uses the centre from ControllerMovement when the target has one, otherwise its
            // transform position.
            return objectTarget.TryGetSpecificBehavior(out ControllerMovement movement) ? movement.GetControllerCenter() : objectTarget.transform.position;
        }
    }

    public string targetType = "Enemy";
    public float range = 8f;
    public UturnHandler uturn;

    /// <summary>
    /// A single Target instance is reused, so holders of it always see the latest choice.
    /// </summary>
    public Target BestTarget { get; } = new Target();

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (uturn == null)
        {
            uturn = controller.GetComponentInChildren<UturnHandler>();
        }
    }

    public void OnUpdate()
    {
        Vector3 position = controller.transform.position;
        // Without a UturnHandler, the character is treated as facing right.
        float facing = uturn != null ? uturn.GetSpriteDirection() : 1f;
        MagicCustomController best = null;
        float bestScore = float.MaxValue;
        foreach (MagicCustomController candidate in SingletonMagic<RegisterControllerHandler>.singleton.GetAllControllerByTypeInRadius(targetType, range, position))
        {
            if (candidate == controller || (candidate.TryGetSpecificBehavior(out ClassicHealthManager health) && health.IsDead))
            {
                continue;
            }
            Vector2 toCandidate = candidate.transform.position - position;
            // For example, a candidate 6 units ahead scores 3 and beats one 4 units behind that
            // scores 4; Mathf.Sign(0) is 1, so a candidate straight above counts as ahead when
            // facing right.
            float score = toCandidate.magnitude * (Mathf.Sign(toCandidate.x) == facing ? 0.5f : 1f);
            // The strict comparison keeps the first candidate found when scores tie.
            if (score < bestScore)
            {
                bestScore = score;
                best = candidate;
            }
        }
        BestTarget.objectTarget = best;
    }
}
