/// <summary>
/// The collectible counters that run statistics record, valued as their counter index.
/// </summary>
public enum ElementID
{
    SOULARY = 0,
    PRISM = 1
}
