/*
 * Platform abstraction used by the user reporting client for JSON conversion, device metadata,
 * HTTP posting with progress, background tasks, analytics events, screenshots, and per-frame and
 * end-of-frame hooks. A separate enum selects how metrics gathering runs.
 */
namespace Unity.Cloud.UserReporting.Client {
    public interface IUserReportingPlatform {
        T DeserializeJson<T>(string json);
        System.Collections.Generic.IDictionary<string, string> GetDeviceMetadata();
        void ModifyUserReport(Unity.Cloud.UserReporting.UserReport userReport);
        void OnEndOfFrame(Unity.Cloud.UserReporting.Client.UserReportingClient client);
        /// <summary>
        /// Progress is reported as two floats, and the final callback receives a bool with the
        /// response bytes.
        /// </summary>
        void Post(string endpoint, string contentType, byte[] content, System.Action<float, float> progressCallback, System.Action<bool, byte[]> callback);
        /// <summary>
        /// The task's result is passed to the callback as an object, so callers must cast it.
        /// </summary>
        void RunTask(System.Func<object> task, System.Action<object> callback);
        void SendAnalyticsEvent(string eventName, System.Collections.Generic.Dictionary<string, object> eventData);
        string SerializeJson(object instance);
        void TakeScreenshot(int frameNumber, int maximumWidth, int maximumHeight, object source, System.Action<int, byte[]> callback);
        void Update(Unity.Cloud.UserReporting.Client.UserReportingClient client);
    }

    /// <summary>
    /// Chooses whether metrics are gathered automatically, manually or not at all.
    /// </summary>
    public enum MetricsGatheringMode {
        Automatic,
        Manual,
        Disabled,
    }
}
