// Stand-in for the game engine: a timeline track holding its clips.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => clips;

        /// <summary>A clip of the given asset, starting at the end of the track's last clip and lasting one second.</summary>
        public TimelineClip CreateClip<T>() where T : PlayableAsset, new()
        {
            double start = 0d;
            foreach (TimelineClip existing in clips)
            {
                start = System.Math.Max(start, existing.end);
            }
            TimelineClip clip = new TimelineClip { asset = CreateInstance<T>(), start = start, duration = 1d };
            clips.Add(clip);
            return clip;
        }

        /// <summary>A track plays through its timeline; alone it makes nothing.</summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;
    }
}
