/// <summary>
/// Runs the shared coroutines of the game's helpers (fades, icon loads) that no caller hosts.
/// </summary>
public class MagicLibCoroutineHandler : SingletonMagic<MagicLibCoroutineHandler>
{
}
