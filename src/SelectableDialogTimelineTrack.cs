/*
 * Red timeline track for selectable dialog clips, bound to a BossVersusScreenUI.
 */
using UnityEngine;
using UnityEngine.Timeline;


[TrackColor(1, 0, 0)]
[TrackClipType(typeof(SelectableDialogTimelineClip))]
[TrackBindingType(typeof(BossVersusScreenUI))]
public class SelectableDialogTimelineTrack : TrackAsset
{
}
