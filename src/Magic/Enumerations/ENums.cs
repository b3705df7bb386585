namespace Magic.Enumerations
{
    /// <summary>
    /// Holder of shared enumerations, imported with using static; the game's current ones live
    /// with their types.
    /// </summary>
    public static class ENums
    {
    }
}
