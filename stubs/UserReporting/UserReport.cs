// Stand-in for the engine maker's user-reporting client: the report, as it is written to JSON.
using System;
using System.Collections.Generic;

namespace Unity.Cloud.UserReporting
{
    public class UserReport
    {
        public string Identifier { get; set; }
        public DateTime CreatedOn { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public Dictionary<string, string> DeviceMetadata { get; set; } = new Dictionary<string, string>();
        public List<UserReportEvent> Events { get; set; } = new List<UserReportEvent>();
    }
}
