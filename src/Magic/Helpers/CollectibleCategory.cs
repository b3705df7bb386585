namespace Magic.Helpers
{
    /// <summary>
    /// The groups of collectible counters.
    /// </summary>
    public static class CollectibleCategory
    {
        public enum ECategory
        {
            CURRENCIES
        }
    }
}
