namespace Magic.Helpers
{
    /// <summary>
    /// Messages about a controller, sent as ints with the controller as parameter.
    /// </summary>
    public enum EventNames
    {
        OnPlayerDead = 100
    }
}
