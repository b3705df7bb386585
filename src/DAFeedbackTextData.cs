using UnityEngine;

/// <summary>
/// Tuning for DAFeedbackTextBehaviour: offset curve, full spread angle, and distance range.
/// </summary>
public class DAFeedbackTextData : GameData
{
    public AnimationCurve moveCurse;
    public float maxAngle = 15f;
    public Vector2 distance = Vector2.one;
}
