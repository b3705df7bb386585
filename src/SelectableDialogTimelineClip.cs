/*
 * Timeline clip that builds its playable from the dialogParameters behaviour set on the clip, and
 * declares no extra clip capabilities.
 */
using System;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class SelectableDialogTimelineClip : PlayableAsset, ITimelineClipAsset
{
    public SelectableDialogTimelineBehavior dialogParameters = new SelectableDialogTimelineBehavior();

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, UnityEngine.GameObject owner)
    {
        return ScriptPlayable<SelectableDialogTimelineBehavior>.Create(graph, dialogParameters);
    }
}
