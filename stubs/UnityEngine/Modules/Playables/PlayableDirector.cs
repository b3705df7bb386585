// Stand-in for the game engine: a director that plays its asset's graph over the asset's duration in game time and raises its events.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        private static readonly List<PlayableDirector> playing = new List<PlayableDirector>();
        private Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();

        public PlayableAsset playableAsset { get; set; }
        public PlayableGraph playableGraph { get; private set; }
        public double time { get; set; }
        public PlayState state { get; private set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0d;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;

        public void SetGenericBinding(Object key, Object value) => bindings[key] = value;
        public Object GetGenericBinding(Object key) => key != null && bindings.TryGetValue(key, out Object value) ? value : null;

        /// <summary>Builds the graph on the first play; after a pause, resumes.</summary>
        public void Play()
        {
            if (playableAsset == null || state == PlayState.Playing)
            {
                return;
            }
            if (!playableGraph.IsValid())
            {
                PlayableGraph graph = PlayableGraph.Create(this);
                graph.AddRoot(playableAsset.CreatePlayable(graph, gameObject));
                playableGraph = graph;
                Root.Behaviour?.OnGraphStart(Root);
            }
            state = PlayState.Playing;
            playing.Add(this);
            played?.Invoke(this);
        }

        public void Stop()
        {
            if (!playableGraph.IsValid())
            {
                return;
            }
            Root.Behaviour?.OnGraphStop(Root);
            playableGraph.Destroy();
            playableGraph = default;
            state = PlayState.Paused;
            playing.Remove(this);
            time = 0d;
            stopped?.Invoke(this);
        }

        [ModuleInitializer]
        internal static void JoinPlayerLoop() => EngineLoop.AfterFixedUpdate += UpdateDirectors;

        /// <summary>Advances every playing director by the step's game time times its root's speed, then stops
        /// those past their duration; runs after each fixed step's FixedUpdate.</summary>
        public static void UpdateDirectors()
        {
            // Unity advances a director in game-time mode once per frame, not after each fixed
            // step.
            foreach (PlayableDirector director in playing.ToArray())
            {
                if (director == null || !director.playableGraph.IsValid())
                {
                    playing.Remove(director);
                    continue;
                }
                float delta = (float)(Time.deltaTime * director.Root.GetSpeed());
                director.time += delta;
                director.Process(delta);
                if (director.time >= director.duration)
                {
                    director.Stop();
                }
            }
        }

        private Playable Root => playableGraph.GetRootPlayableCount() > 0 ? playableGraph.GetRootPlayable(0) : Playable.Null;

        private void Process(float delta)
        {
            if (playableGraph.IsValid())
            {
                Root.Behaviour?.ProcessFrame(Root, new FrameData(1f, delta), null);
            }
        }
    }
}
