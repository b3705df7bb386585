// Stand-in for the game engine: where two 2D colliders touch.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
    }
}
