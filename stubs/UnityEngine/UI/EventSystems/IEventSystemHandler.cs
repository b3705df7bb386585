// Stand-in for the game engine: the base of the interfaces through which the event system calls components.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
