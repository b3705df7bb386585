// Stand-in for the engine maker's user-reporting client: one logged message kept for the next report.
using System;

namespace Unity.Cloud.UserReporting
{
    public class UserReportEvent
    {
        public UserReportEventLevel Level { get; set; }
        public string Message { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
