// Stand-in for the game engine: a timeline, tracks of clips that play over the timeline's duration.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        private readonly List<TrackAsset> tracks = new List<TrackAsset>();

        /// <summary>The end of the last clip.</summary>
        public override double duration
        {
            get
            {
                double end = 0d;
                foreach (TrackAsset track in tracks)
                {
                    foreach (TimelineClip clip in track.GetClips())
                    {
                        end = System.Math.Max(end, clip.end);
                    }
                }
                return end;
            }
        }

        public T CreateTrack<T>(string name) where T : TrackAsset, new()
        {
            T track = CreateInstance<T>();
            track.name = name;
            tracks.Add(track);
            return track;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            TimelinePlayable timeline = new TimelinePlayable();
            foreach (TrackAsset track in tracks)
            {
                foreach (TimelineClip clip in track.GetClips())
                {
                    if (clip.asset != null)
                    {
                        timeline.clips.Add((track, clip, clip.asset.CreatePlayable(graph, owner)));
                    }
                }
            }
            Playable playable = new Playable(graph, timeline);
            timeline.OnPlayableCreate(playable);
            return playable;
        }

        /// <summary>Runs each clip's playable with weight 1 inside the clip and 0 outside, handing it the track's binding.</summary>
        private sealed class TimelinePlayable : PlayableBehaviour
        {
            public readonly List<(TrackAsset track, TimelineClip clip, Playable playable)> clips = new List<(TrackAsset, TimelineClip, Playable)>();

            public override void OnGraphStart(Playable playable)
            {
                foreach ((TrackAsset track, TimelineClip clip, Playable child) in clips)
                {
                    child.Behaviour?.OnGraphStart(child);
                }
            }

            public override void OnGraphStop(Playable playable)
            {
                foreach ((TrackAsset track, TimelineClip clip, Playable child) in clips)
                {
                    child.Behaviour?.OnGraphStop(child);
                }
            }

            public override void ProcessFrame(Playable playable, FrameData info, object playerData)
            {
                PlayableDirector director = playable.GetGraph().GetResolver() as PlayableDirector;
                double time = director != null ? director.time : 0d;
                foreach ((TrackAsset track, TimelineClip clip, Playable child) in clips)
                {
                    float weight = time >= clip.start && time < clip.end ? 1f : 0f;
                    object binding = director != null ? director.GetGenericBinding(track) : null;
                    // A clip's playable is only handed a weight of 0 or 1. Timeline would also
                    // blend overlapping clips by their ease, set each clip's local time from its
                    // start and call OnBehaviourPlay when a clip begins.
                    child.Behaviour?.ProcessFrame(child, new FrameData(weight, info.deltaTime), binding);
                }
            }
        }
    }
}
