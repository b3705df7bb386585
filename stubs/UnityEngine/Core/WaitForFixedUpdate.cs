// Stand-in for the game engine: a coroutine wait until after the next fixed update.
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
