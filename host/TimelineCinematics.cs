using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Host
{
    /// <summary>
    /// Cinematic objects as the level scenes hold them: a director with its timeline (an animation
    /// track whose blank clip gives the length, and a signal track calling the Timeline_* scripts
    /// on the same object), the world 5 boss cutscene with its two timelines, and a timeline that a
    /// level link plays once the enemies of its area are gone.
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
        /// The end-of-demo cinematic, of 4 seconds, played through the cinematic manager: the player
        /// is hidden at 0.5, plays anim at 1 and is shown again at 2; the end-of-demo screen comes at 3.
        /// </summary>
        public static DA_CustomTimelineCinematic EndOfDemo(string anim, Transform canvas)
        {
            GameObject root = new GameObject("EndOfDemoCinematic");
            Timeline_PlayPlayerAnim player = root.AddComponent<Timeline_PlayPlayerAnim>();
            Timeline_EndOfDemo end = root.AddComponent<Timeline_EndOfDemo>();
            end.endOfDemoUI = FirstScene.UI("EndOfDemoScreen", canvas);
            end.endOfDemoUI.SetActive(false);
            DA_CustomTimelineCinematic cinematic = root.AddComponent<DA_CustomTimelineCinematic>();
            cinematic.director = Director(root, Timeline("EndOfDemo", 4d,
                (0.5d, () => player.DisplayPlayer(false)),
                (1d, () => player.PlayPlayerAnim(anim)),
                (2d, () => player.DisplayPlayer(true)),
                (3d, end.ShowEndOfDemoUI)));
            return cinematic;
        }

        /// <summary>The end-of-early-access cinematic: 2 seconds, the player killed at 1.</summary>
        public static PlayableDirector EndOfEarlyAccess(params GameAction[] onDeathScreen)
        {
            GameObject root = new GameObject("EndOfEarlyAccessCinematic");
            Timeline_EndOfEarlyAccess end = root.AddComponent<Timeline_EndOfEarlyAccess>();
            end.onDeathScreen = onDeathScreen;
            return Director(root, Timeline("EndOfEarlyAccess", 2d, (1d, end.KillPlayer)));
        }

        /// <summary>A cinematic that ends the run: 2 seconds, back to the lobby at 1.</summary>
        public static PlayableDirector BackToLobby()
        {
            GameObject root = new GameObject("BackToLobbyCinematic");
            Timeline_BackToLobby back = root.AddComponent<Timeline_BackToLobby>();
            return Director(root, Timeline("BackToLobby", 2d, (1d, back.BackToLobby)));
        }

        /// <summary>
        /// The world 5 boss cutscene, inactive until the fight's end enables it: the first-time
        /// timeline runs its game actions (the war boss beaten) at its end, the normal one has none.
        /// </summary>
        public static World5BossCutsceneHelper World5BossCutscene(double firstTimeSeconds, double normalSeconds)
        {
            GameObject root = new GameObject("World5BossCutscene");
            root.SetActive(false);
            TimelineGameActions actions = root.AddComponent<TimelineGameActions>();
            actions.actions.Add(ScriptableObject.CreateInstance<BeatWarBossGameAction>());
            World5BossCutsceneHelper helper = root.AddComponent<World5BossCutsceneHelper>();
            helper.firstTimeBeatCutscene = Timeline("FirstTimeBeat", firstTimeSeconds, (firstTimeSeconds - 0.5d, actions.ExecuteActions));
            helper.normalCutscene = Timeline("Normal", normalSeconds);
            helper.director = root.AddComponent<PlayableDirector>();
            return helper;
        }

        /// <summary>
        /// An area watched for enemies (those of EnemyPrefab), linked to an object whose timeline
        /// of the given length plays once the area has been empty for half a second.
        /// </summary>
        public static ActivateTimeline LinkedTimeline(Vector3 center, Vector2 size, double seconds)
        {
            GameObject area = new GameObject("EnemyArea", typeof(BoxCollider2D));
            area.SetActive(false);
            area.transform.position = center;
            BoxCollider2D zone = area.GetComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = size;
            CollidingEnumerator colliding = area.AddComponent<CollidingEnumerator>();
            colliding.controllerTypes.Add("Enemy");
            CheckEnemyInTrigger check = area.AddComponent<CheckEnemyInTrigger>();
            check.collidingCol = colliding;
            check.timeWithNoEnemy = 0.5f;

            GameObject cinematic = new GameObject("LinkedCinematic");
            ActivateTimeline activate = cinematic.AddComponent<ActivateTimeline>();
            activate.director = Director(cinematic, Timeline("Linked", seconds));
            LevelLink link = area.AddComponent<LevelLink>();
            link.sender = check;
            link.receivers = new List<MonoBehaviour> { activate };
            area.SetActive(true);
            return activate;
        }

        private static PlayableDirector Director(GameObject owner, PlayableAsset asset)
        {
            PlayableDirector director = owner.AddComponent<PlayableDirector>();
            director.playableAsset = asset;
            return director;
        }
    }
}
