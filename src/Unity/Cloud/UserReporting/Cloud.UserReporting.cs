namespace Unity.Cloud.UserReporting {
    /// <summary>
    /// Indicates the level of severity in a given event.
    /// </summary>
    public enum UserReportEventLevel {
        /// <summary>
        /// Severity rises with the value, from Info 0 to Error 3.
        /// </summary>
        Info = 0,

        Success = 1,

        Warning = 2,

        Error = 3,
    }

    /// <summary>
    /// Represents a hint for the appearance of the control.
    /// </summary>
    public enum UserReportAppearanceHint {
        /// <summary>
        /// Normal is 0, the enum's default value.
        /// </summary>
        Normal = 0,

        Landscape = 1,

        Portrait = 2,

        Large = 3,
    }
}
