/*
 * A timeline clip that creates a ScriptPlayable of DA_TimelineDialogBehaviour from the
 * dialogParameters set on the clip.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using Magic.Gameplay;
using Magic;

public class DA_TimelineDialogClip : BaseTimelineDialogClip
{
    public DA_TimelineDialogBehaviour dialogParameters = new DA_TimelineDialogBehaviour();

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<DA_TimelineDialogBehaviour>.Create(graph, dialogParameters);

    }
}
