// Stand-in for FMOD Studio: how an event instance stops.
namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
    }
}
