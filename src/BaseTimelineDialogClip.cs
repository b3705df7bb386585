using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// A timeline clip that plays a dialog; subclasses make the playable of their dialog behaviour.
/// No blending, so the clip weight is either 0 or 1.
/// </summary>
public abstract class BaseTimelineDialogClip : PlayableAsset, ITimelineClipAsset
{
    public ClipCaps clipCaps => ClipCaps.None;
}
