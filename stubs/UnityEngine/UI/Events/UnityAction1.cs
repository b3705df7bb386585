// Stand-in for the game engine: the callback type of a UI event with one argument.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}
