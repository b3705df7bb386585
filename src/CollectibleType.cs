/// <summary>
/// Collectible counter indices, as the [Collectible] int fields hold them.
/// </summary>
public static class CollectibleType
{
    /// <summary>
    /// The main currency, counter 0, that enemies drop and end of run rewards give.
    /// </summary>
    public const int GOLD = 0;
}
