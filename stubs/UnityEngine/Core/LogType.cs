// Stand-in for the game engine: the kind of a log message.
namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }
}
