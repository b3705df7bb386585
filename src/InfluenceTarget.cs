using System;
using UnityEngine;

/// <summary>
/// A point that draws the camera toward it; influence is its weight against the players', which
/// weigh 1 together.
/// </summary>
[Serializable]
public class InfluenceTarget
{
    public Transform influenceTarget;
    public float influence = 1f;
}
