/// <summary>The collectible counters that the game gives a role.</summary>
public static class CollectibleModule
{
    /// <summary>The souls that enemies drop are the main currency.</summary>
    public const int SoulIndex = CollectibleType.GOLD;
}
