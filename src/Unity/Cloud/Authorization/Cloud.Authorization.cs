namespace Unity.Cloud.Authorization {
    /// <summary>
    /// Enumerates the current support levels available for a user.
    /// </summary>
    public enum LicenseLevel {
        /// <summary>
        /// Values are spaced by ten and rise with the level.
        /// </summary>
        None = 0,

        Personal = 10,

        Plus = 20,

        Pro = 30,
    }
}
