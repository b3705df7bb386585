// Stand-in for the game engine: whether a director plays.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing,
    }
}
