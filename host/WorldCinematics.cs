using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.Video;

namespace Host
{
    /// <summary>
    /// The cinematic part of a level scene: the cinematic manager on the game camera, and a boss's
    /// versus cinematic, a timeline whose dialog track holds the timeline while its dialog is read;
    /// the end-of-game video that the last elevator instantiates.
    /// </summary>
    public static class WorldCinematics
    {
        public static CinematicManager EnsureCinematicManager()
        {
            if (CinematicManager.singleton == null)
            {
                ClassicPlayerCamera camera = Object.FindObjectOfType<ClassicPlayerCamera>();
                GameObject host = camera != null ? camera.gameObject : new GameObject("Cinematics");
                if (host.GetComponent<CameraSwitching>() == null)
                {
                    host.AddComponent<CameraSwitching>();
                }
                host.AddComponent<CinematicManager>();
            }
            return CinematicManager.singleton;
        }

        /// <summary>
        /// The versus screen cinematic: a dialog clip of the given length that chooses among
        /// possibleDialogs; the timeline waits on it while the dialog is read.
        /// </summary>
        public static DA_CustomTimelineCinematic VersusCinematic(Transform parent, List<SelectableDialogData> possibleDialogs, CharacterDialogData leftSpeaker, float seconds)
        {
            GameObject root = new GameObject("VersusCinematic");
            root.transform.SetParent(parent, false);
            BossVersusScreenUI versus = new GameObject("VersusScreen", typeof(Animator)).AddComponent<BossVersusScreenUI>();
            versus.transform.SetParent(root.transform);
            versus.versusTalkAnimator = versus.GetComponent<Animator>();

            TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            timeline.name = "VersusTimeline";
            SelectableDialogTimelineTrack track = timeline.CreateTrack<SelectableDialogTimelineTrack>("Dialog");
            TimelineClip dialogClip = track.CreateClip<SelectableDialogTimelineClip>();
            dialogClip.duration = seconds;
            SelectableDialogTimelineBehavior parameters = ((SelectableDialogTimelineClip)dialogClip.asset).dialogParameters;
            parameters.possiblesDialogs = possibleDialogs;
            parameters.leftSpeakerData = leftSpeaker;

            PlayableDirector director = root.AddComponent<PlayableDirector>();
            director.playableAsset = timeline;
            director.SetGenericBinding(track, versus);
            DA_CustomTimelineCinematic cinematic = root.AddComponent<DA_CustomTimelineCinematic>();
            cinematic.director = director;
            return cinematic;
        }

        /// <summary>
        /// The end video asset: its canvas with the video launcher (the four ending clips, of the
        /// given length each), the skip hint and the end credits, which scroll for creditsSeconds.
        /// </summary>
        public static GameObject EndVideo(Transform room, float clipSeconds, float creditsSeconds)
        {
            // The asset is active itself, as a prefab is, but kept out of play under an inactive holder.
            GameObject holder = new GameObject("EndVideoAsset");
            holder.SetActive(false);
            holder.transform.SetParent(room, false);
            GameObject root = FirstScene.UI("EndVideo", holder.transform, typeof(Canvas));
            NathalieVideoLauncher launcher = FirstScene.Module<NathalieVideoLauncher>("VideoLauncher", root.transform);
            launcher.idleTime = 0.5f;
            launcher.videoPlayer = new GameObject("VideoPlayer", typeof(VideoPlayer)).GetComponent<VideoPlayer>();
            launcher.videoPlayer.transform.SetParent(launcher.transform);
            launcher.videoPlayer.targetTexture = new RenderTexture(1920, 1080, 0);
            launcher.normalEndClipPart1 = FirstScene.Video("NormalEnd1", clipSeconds);
            launcher.normalEndClipPart2 = FirstScene.Video("NormalEnd2", clipSeconds);
            launcher.specialEndClipPart1 = FirstScene.Video("SpecialEnd1", clipSeconds);
            launcher.specialEndClipPart2 = FirstScene.Video("SpecialEnd2", clipSeconds);
            launcher.OnNormalEndClip1 = launcher.OnNormalEndClip2 = launcher.OnSpecialEndClip1 = launcher.OnSpecialEndClip2 = launcher.OnSkip = new GameAction[0];
            launcher.skipText = FirstScene.Module<Magic.UI.UIModule>("SkipText", launcher.transform);
            launcher.credits = Menus.BuildCredits(root.transform);
            launcher.credits.scrollDuration = creditsSeconds;
            return root;
        }
    }
}
