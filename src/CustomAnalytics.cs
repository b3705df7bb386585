using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the game's analytics: ready once Start has run, stopped when the game quits or the
/// object goes. Events go through AnalyticsWrapper only while AnalyticsEnabled.
/// </summary>
public class CustomAnalytics : MonoBehaviour
{
    protected bool analyticsOk;

    protected virtual IEnumerator Start()
    {
        analyticsOk = true;
        yield break;
    }

    protected bool AnalyticsEnabled()
    {
        return analyticsOk;
    }

    /// <summary>
    /// Called once, at quit or when the object goes; it turns analytics off.
    /// </summary>
    protected virtual void StopAnalytics()
    {
        analyticsOk = false;
    }

    void OnApplicationQuit()
    {
        if (analyticsOk)
            StopAnalytics();
    }

    void OnDestroy()
    {
        if (analyticsOk)
            StopAnalytics();
    }
}
