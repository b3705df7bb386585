using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Host
{
    /// <summary>
    /// The cinematic part of a level scene: the cinematic manager on the game camera, and a boss's
    /// versus cinematic, a timeline whose dialog track holds the timeline while its dialog is read.
    /// </summary>
    public static class WorldCinematics
    {
        public static CinematicManager EnsureCinematicManager()
        {
            if (CinematicManager.singleton == null)
            {
                ClassicPlayerCamera camera = Object.FindObjectOfType<ClassicPlayerCamera>();
                GameObject host = camera != null ? camera.gameObject : new GameObject("Cinematics");
                host.AddComponent<CameraSwitching>();
                host.AddComponent<CinematicManager>();
            }
            return CinematicManager.singleton;
        }

        /// <summary>
        /// The versus screen cinematic: a dialog clip of the given length that chooses among
        /// possibleDialogs; the timeline waits on it while the dialog is read.
        /// </summary>
        public static DA_CustomTimelineCinematic VersusCinematic(List<SelectableDialogData> possibleDialogs, CharacterDialogData leftSpeaker, float seconds)
        {
            GameObject root = new GameObject("VersusCinematic");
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
    }
}
