using System;
using UnityEngine;

/// <summary>The settings of an ejection (EjectionManager.basicEjection) that a data asset holds.</summary>
[Serializable]
public class EjectionData
{
    public Vector2 ejectionDirection = Vector2.up;
    public float ejectionForce = 10f;
    public float ejectionTime = 0.3f;
    public AnimationCurve ejectionCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
    public float ejectionFreeze;
    public int ejectionPriority;
}
