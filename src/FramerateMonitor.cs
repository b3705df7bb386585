/*
 * Calls Trigger once the frame rate has stayed below MinimumFramerate for longer than
 * MaximumDurationInSeconds in a row.
 */
using UnityEngine;

public class FramerateMonitor : UserReportingMonitor
{
    float duration;

    public float MaximumDurationInSeconds;
    public float MinimumFramerate;

    public FramerateMonitor()
    {
        MaximumDurationInSeconds = 10.0f;
        MinimumFramerate = 15;
    }

    void Update()
    {
        float time = Time.deltaTime;
        var framerate = 1.0f / time;
        if (framerate < MinimumFramerate)
        {
            duration += time;
        }
        else
        {
            duration = 0;
        }

        // At 0.1 s per frame (10 fps, under the default 15), it fires after just over 10 s.
        if (duration > MaximumDurationInSeconds)
        {
            duration = 0;
            Trigger();
        }
    }
}
