using System;
using UnityEngine.Timeline;

namespace Host
{
    /// <summary>A timeline's signal track: its signals sit at their time.</summary>
    public class SignalTrack : TrackAsset
    {
        public void Emit(double time, Action reaction)
        {
            TimelineClip clip = CreateClip<SignalClip>();
            clip.start = time;
            // A signal has no length; the window only lets one frame step land in it.
            clip.duration = 0.1d;
            ((SignalClip)clip.asset).reaction = reaction;
        }
    }
}
