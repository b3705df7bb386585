using System.Collections.Generic;

/// <summary>
/// What a fight collider may hit and how often.
/// </summary>
public class FightColliderData : GameData
{
    /// <summary>
    /// The controller types it hits; empty hits every controller but its own.
    /// </summary>
    public List<string> targetControllerTypes = new List<string>();
    /// <summary>
    /// Seconds before the same receiver can be hit again by the same attack.
    /// </summary>
    public float hitCooldown = 0.3f;
    /// <summary>
    /// The DamageReceiver.StatusType bits of its hits.
    /// </summary>
    [DamageType]
    public int damageType = DamageReceiver.StatusType.Normal;
}
