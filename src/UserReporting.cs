using System;
using UnityEngine;
using Unity.Cloud.UserReporting.Client;
using Unity.Cloud.UserReporting;
using Assets.UserReporting.Scripts.Plugin;

/// <summary>
/// Progress states of the user report flow, and a choice between a default and an async platform.
/// </summary>
public enum UserReportingState
{
    Idle,
    CreatingUserReport,
    ShowingForm,
    SubmittingForm,
}

[Serializable]
public enum UserReportingPlatformType
{
    Default,
    Async,
}
