// Stand-in for the game engine: a video clip, known by its length in seconds.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; set; }
    }
}
