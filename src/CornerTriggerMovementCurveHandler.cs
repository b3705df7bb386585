using UnityEngine;

/// <summary>A corner move whose height and forward move follow their own curves over the move's progress.</summary>
public class CornerTriggerMovementCurveHandler : CornerTriggerHandler
{
    public AnimationCurve upCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public AnimationCurve forwardCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    protected override Vector2 PositionAt(float progress)
    {
        Vector2 move = CurrentTarget - startPosition;
        return startPosition + new Vector2(move.x * forwardCurve.Evaluate(progress), move.y * upCurve.Evaluate(progress));
    }
}
