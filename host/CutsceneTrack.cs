using UnityEngine.Timeline;

namespace Host
{
    /// <summary>A track of a boss cutscene timeline: its animation clips are blank, only their length counts; or its dialog clips.</summary>
    public class CutsceneTrack : TrackAsset
    {
    }
}
