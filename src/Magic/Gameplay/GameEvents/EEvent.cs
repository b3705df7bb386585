namespace Magic.Gameplay.GameEvents
{
    /// <summary>
    /// Gameplay messages, sent as ints.
    /// </summary>
    public enum EEvent
    {
        PlayerSpawned = 300
    }
}
