/// <summary>
/// Runs coroutines for objects that may be switched off or destroyed before the coroutine ends.
/// </summary>
public class CoroutineHandler : SingletonMagic<CoroutineHandler>
{
}
