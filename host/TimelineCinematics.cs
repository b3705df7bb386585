using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Host
{
    /// <summary>
    /// Cinematic objects as the level scenes hold them: a timeline (an animation track whose blank
    /// clip gives the length, and a signal track calling scripts of the scene) and the world 5 boss
    /// cutscene with its two timelines.
    /// </summary>
    public static class TimelineCinematics
    {
        public static TimelineAsset Timeline(string name, double seconds, params (double time, Action reaction)[] signals)
        {
            TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            timeline.name = name;
            timeline.CreateTrack<CutsceneTrack>("Animation").CreateClip<TimelineAsset>().duration = seconds;
            SignalTrack track = timeline.CreateTrack<SignalTrack>("Signals");
            foreach ((double time, Action reaction) in signals)
            {
                track.Emit(time, reaction);
            }
            return timeline;
        }

        /// <summary>
        /// The world 5 boss cutscene, inactive until the fight's end enables it: the first-time
        /// timeline runs its game actions (the war boss beaten) at its end, the normal one has none.
        /// </summary>
        public static World5BossCutsceneHelper World5BossCutscene(Transform parent, double firstTimeSeconds, double normalSeconds)
        {
            GameObject root = new GameObject("World5BossCutscene");
            root.SetActive(false);
            root.transform.SetParent(parent, false);
            TimelineGameActions actions = root.AddComponent<TimelineGameActions>();
            actions.actions.Add(ScriptableObject.CreateInstance<BeatWarBossGameAction>());
            World5BossCutsceneHelper helper = root.AddComponent<World5BossCutsceneHelper>();
            helper.firstTimeBeatCutscene = Timeline("FirstTimeBeat", firstTimeSeconds, (firstTimeSeconds - 0.5d, actions.ExecuteActions));
            helper.normalCutscene = Timeline("Normal", normalSeconds);
            helper.director = root.AddComponent<PlayableDirector>();
            return helper;
        }
    }
}
