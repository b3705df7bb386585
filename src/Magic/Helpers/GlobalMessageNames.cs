namespace Magic.Helpers
{
    /// <summary>
    /// Messages about the whole game, sent as ints.
    /// </summary>
    public enum GlobalMessageNames
    {
        OnReturnToLobby = 200
    }
}
