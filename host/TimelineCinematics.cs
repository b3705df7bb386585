using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Host
{
    /// <summary>
    /// Cinematic objects as the level scenes hold them: a timeline (an animation track whose blank
    /// clip gives the length, and a signal track calling scripts of the scene) and the world 5 boss
    /// cutscene with its two timelines, during which the player stands idle and hidden.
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
        /// timeline tells lastWords from its first half second on (held while they are read) and
        /// runs its game actions (the war boss beaten) at its end, the normal one has none.
        /// </summary>
        public static World5BossCutsceneHelper World5BossCutscene(Transform parent, double firstTimeSeconds, double normalSeconds, DialogData lastWords)
        {
            GameObject root = new GameObject("World5BossCutscene");
            root.SetActive(false);
            root.transform.SetParent(parent, false);
            TimelineGameActions actions = root.AddComponent<TimelineGameActions>();
            actions.actions.Add(ScriptableObject.CreateInstance<BeatWarBossGameAction>());
            Timeline_PlayPlayerAnim player = root.AddComponent<Timeline_PlayPlayerAnim>();
            World5BossCutsceneHelper helper = root.AddComponent<World5BossCutsceneHelper>();
            TimelineAsset firstTime = Timeline("FirstTimeBeat", firstTimeSeconds, (0d, () => HidePlayer(player)), (firstTimeSeconds - 0.5d, actions.ExecuteActions), (firstTimeSeconds - 0.2d, () => player.DisplayPlayer(true)));
            TimelineClip dialog = firstTime.CreateTrack<CutsceneTrack>("Dialog").CreateClip<DA_TimelineDialogClip>();
            dialog.start = 0.5d;
            dialog.duration = 0.5d;
            ((DA_TimelineDialogClip)dialog.asset).dialogParameters.dialog = lastWords;
            helper.firstTimeBeatCutscene = firstTime;
            helper.normalCutscene = Timeline("Normal", normalSeconds, (0d, () => HidePlayer(player)), (normalSeconds - 0.2d, () => player.DisplayPlayer(true)));
            helper.director = root.AddComponent<PlayableDirector>();
            return helper;
        }

        private static void HidePlayer(Timeline_PlayPlayerAnim player)
        {
            player.PlayPlayerAnim("Idle");
            player.DisplayPlayer(false);
        }
    }
}
