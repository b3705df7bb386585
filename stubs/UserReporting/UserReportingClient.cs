// Stand-in for the engine maker's user-reporting client: builds reports from the device and the recent log, and hands them to the platform to post.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Unity.Cloud.UserReporting.Client
{
    public class UserReportingClient
    {
        private const int EventsLimit = 100;

        private readonly List<UserReportEvent> events = new List<UserReportEvent>();

        public UserReportingClient(string endpoint, IUserReportingPlatform platform)
        {
            Endpoint = endpoint;
            Platform = platform;
        }

        /// <summary>The folder that reports are posted to, one file per report.</summary>
        public string Endpoint { get; }

        public IUserReportingPlatform Platform { get; }

        /// <summary>Keeps the last EventsLimit messages; may be called from any thread.</summary>
        public void LogEvent(UserReportEventLevel level, string message)
        {
            lock (events)
            {
                events.Add(new UserReportEvent { Level = level, Message = message, Timestamp = DateTime.UtcNow });
                if (events.Count > EventsLimit)
                {
                    events.RemoveAt(0);
                }
            }
        }

        public void CreateUserReport(Action<UserReport> callback)
        {
            UserReport userReport = new UserReport
            {
                Identifier = Guid.NewGuid().ToString("N"),
                CreatedOn = DateTime.UtcNow,
            };
            foreach (KeyValuePair<string, string> pair in Platform.GetDeviceMetadata())
            {
                userReport.DeviceMetadata[pair.Key] = pair.Value;
            }
            lock (events)
            {
                userReport.Events.AddRange(events);
            }
            Platform.ModifyUserReport(userReport);
            callback(userReport);
        }

        /// <summary>Posts the report as JSON to Endpoint/Identifier.json; the callback gets whether it arrived.</summary>
        public void SendUserReport(UserReport userReport, Action<bool, UserReport> callback)
        {
            Platform.RunTask(() => Platform.SerializeJson(userReport), json =>
            {
                byte[] content = Encoding.UTF8.GetBytes((string)json);
                string endpoint = Path.Combine(Endpoint, userReport.Identifier + ".json");
                Platform.Post(endpoint, "application/json", content, null, (success, response) => callback?.Invoke(success, userReport));
            });
        }
    }
}
