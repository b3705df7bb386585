// Stand-in for the game engine: logs to the console (errors to standard error) and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        /// <summary>
        /// The context object is ignored here, where Unity uses it to highlight the object in the
        /// editor.
        /// </summary>
        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception);
        }

        /// <summary>
        /// Draws nothing in this stub, where Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            string stackTrace = message is Exception exception ? exception.StackTrace ?? "" : "";
            if (type == LogType.Log)
            {
                Console.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + text);
            }
            Application.RaiseLog(type == LogType.Exception ? message.GetType().Name + ": " + ((Exception)message).Message : text, stackTrace, type);
        }
    }
}
