using UnityEngine;

/// <summary>
/// Movement effect values for effect zone
/// </summary>
public class MovementEffectZoneTriggerData : BaseEffectZoneTriggerData
{
    /// <summary>
    /// Added to GlobalMoveMultiplier, not multiplied; a negative value slows the character.
    /// </summary>
    public float speedModifier = 0.5f;
}
