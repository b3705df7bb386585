// Stand-in for the game engine: a clip on a timeline track, its asset placed in time.
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineClip
    {
        public PlayableAsset asset { get; set; }
        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
    }
}
