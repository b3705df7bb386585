namespace Magic.Helpers
{
    /// <summary>
    /// Messages of the game's life sent through EventManager.
    /// </summary>
    public enum GameEvents
    {
        /// <summary>The game went back to the hub or the title after a restart or a quit.</summary>
        GameReset
    }
}
