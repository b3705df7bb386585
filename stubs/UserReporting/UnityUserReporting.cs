// Stand-in for the engine maker's user-reporting client: the client in use, whose reports go to a folder under Application.persistentDataPath.
using System.IO;
using Unity.Cloud.UserReporting.Client;
using UnityEngine;

namespace Unity.Cloud.UserReporting.Plugin
{
    public static class UnityUserReporting
    {
        private static UnityUserReportingPlatform platform;

        /// <summary>Null until Configure.</summary>
        public static UserReportingClient CurrentClient { get; private set; }

        /// <summary>No client and no log kept, as before the first Configure.</summary>
        public static void Reset()
        {
            if (platform != null)
            {
                Application.logMessageReceived -= platform.ReceiveLogMessage;
            }
            platform = null;
            CurrentClient = null;
        }

        /// <summary>A new client posting to persistentDataPath/UserReports as it is now; the log is kept from the first call.</summary>
        public static void Configure()
        {
            if (platform == null)
            {
                platform = new UnityUserReportingPlatform();
                Application.logMessageReceived += platform.ReceiveLogMessage;
            }
            CurrentClient = new UserReportingClient(Path.Combine(Application.persistentDataPath, "UserReports"), platform);
        }
    }
}
