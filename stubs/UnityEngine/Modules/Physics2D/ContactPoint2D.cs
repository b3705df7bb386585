// Stand-in for the game engine: where two 2D colliders touch; the game only passes it on.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
    }
}
