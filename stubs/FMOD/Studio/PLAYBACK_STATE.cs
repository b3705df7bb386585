// Stand-in for FMOD Studio: the playback state of an event instance.
namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED,
    }
}
