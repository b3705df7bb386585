using System;
using UnityEngine;
using UnityEngine.Playables;

namespace Host
{
    /// <summary>
    /// A signal of a timeline: when the timeline reaches the clip, its receiver's reaction runs once
    /// (a signal receiver calling the method of a script on the cinematic's object).
    /// </summary>
    public class SignalClip : PlayableAsset
    {
        public Action reaction;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return ScriptPlayable<Emitter>.Create(graph, new Emitter { reaction = reaction });
        }

        public class Emitter : PlayableBehaviour
        {
            public Action reaction;
            private bool emitted;

            public override void ProcessFrame(Playable playable, FrameData info, object playerData)
            {
                if (info.weight > 0f && !emitted)
                {
                    emitted = true;
                    reaction?.Invoke();
                }
            }
        }
    }
}
