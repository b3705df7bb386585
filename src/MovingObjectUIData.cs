/*
 * Tuning for MovingObjectUI: travel time, end wait, speed curve over distance, and an optional
 * sine offset's amplitude and curve.
 */
using UnityEngine;

public class MovingObjectUIData : GameData
{
    public bool hasSinusMovement;
    public float timeToMove = 1.5f;
    public float waitTimeOnEnd = .5f;
    public AnimationCurve speedOverTime = new AnimationCurve();


    public float amplitude = 1f;
    public AnimationCurve sinusCurve = new AnimationCurve();
}
