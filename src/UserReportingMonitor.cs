using Magic.Helpers;
using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;

/// <summary>
/// Files a report without the form when a derived monitor calls Trigger, summarised with the
/// monitor's type. A monitor files one report at most.
/// </summary>
public class UserReportingMonitor : MonoBehaviour
{
    bool triggered;

    protected void Trigger()
    {
        if (triggered)
            return;

        triggered = true;

        if (UnityUserReporting.CurrentClient == null)
            UnityUserReporting.Configure();

        UnityUserReporting.CurrentClient.CreateUserReport(userReport =>
        {
            userReport.Summary = GetType().Name + " triggered";
            UnityUserReporting.CurrentClient.SendUserReport(userReport, (success, sentReport) =>
            {
                if (!success)
                    MagicDebug.DebugLogError("User report " + sentReport.Identifier + " was not sent");
            });
        });
    }
}
