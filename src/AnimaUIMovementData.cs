/*
 * Tuning values for the token flight: a time-based speed curve, its duration, a lerp scale and the
 * sine wobble.
 */
using UnityEngine;

public class AnimaUIMovementData : GameData
{
    public AnimationCurve speedCurve;
    
    public float journeyTime;

    public float LerpSpeed = 2.5f;

    public float sinAmplitude = 5;

    public float sinFrequency = 5;
}
