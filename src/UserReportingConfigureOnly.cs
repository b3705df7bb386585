/*
 * Configures Unity User Reporting at startup, unless a client already exists.
 */
using UnityEngine;

public class UserReportingConfigureOnly : MonoBehaviour
{
    void Start()
    {
        if (Unity.Cloud.UserReporting.Plugin.UnityUserReporting.CurrentClient == null)
        {
            Unity.Cloud.UserReporting.Plugin.UnityUserReporting.Configure();
        }
    }
}
