using UnityEngine.Timeline;

namespace Host
{
    /// <summary>A track of a boss cutscene timeline; its clips (the animations) are blank, only their length counts.</summary>
    public class CutsceneTrack : TrackAsset
    {
    }
}
