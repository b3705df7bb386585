// Stand-in for the game engine: the base of the things a coroutine waits on.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
