// Stand-in for the game engine: the callback type of a UI event.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
