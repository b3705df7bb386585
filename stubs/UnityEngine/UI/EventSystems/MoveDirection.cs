// Stand-in for the game engine: the direction of a UI move.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection
    {
        Left,
        Up,
        Right,
        Down,
        None,
    }
}
