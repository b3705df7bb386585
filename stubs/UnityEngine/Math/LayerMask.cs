// Stand-in for the game engine: a bit mask of physics layers; the game only holds fields of it.
namespace UnityEngine
{
    public struct LayerMask
    {
    }
}
