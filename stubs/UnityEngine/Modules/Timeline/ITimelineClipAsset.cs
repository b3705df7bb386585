// Stand-in for the game engine: a clip asset telling the timeline what its clips can do.
namespace UnityEngine.Timeline
{
    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }
}
