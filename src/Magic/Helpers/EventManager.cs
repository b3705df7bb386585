/*
 * Stores listeners in one static dictionary keyed by the boxed message. All SendMessage overloads
 * funnel into Send, which hands the sender or parameter to each listener. A boxed enum equals
 * another only when both the enum type and the value match, so EnemyKilled and its int value are
 * separate keys.
 */
using System;
using System.Collections.Generic;

namespace Magic.Helpers
{
    /// <summary>
    /// Messages by name: a message sent reaches every listener registered for it, with the
    /// parameter it was sent with. A message is an int or an enum value (an enum value only
    /// matches the same enum value).
    /// </summary>
    public static class EventManager
    {
        public enum Event
        {
            PlayerDied,
            EnemyKilled,
            BossKilled,
            MiniBossKilled,
            ChunkChoosed
        }

        private static readonly Dictionary<object, List<Action<object>>> listeners = new Dictionary<object, List<Action<object>>>();

        public static void AddListener(object message, Action<object> listener)
        {
            if (!listeners.TryGetValue(message, out List<Action<object>> list))
            {
                list = new List<Action<object>>();
                listeners.Add(message, list);
            }
            // The same listener added twice is called twice per message.
            list.Add(listener);
        }

        public static void RemoveListener(object message, Action<object> listener)
        {
            // Removing a listener leaves its list, possibly empty, in the dictionary.
            if (listeners.TryGetValue(message, out List<Action<object>> list))
                list.Remove(listener);
        }

        public static void SendMessage(int message)
        {
            Send(message, null);
        }

        public static void SendMessage(System.Enum message)
        {
            Send(message, null);
        }

        public static void SendMessage(object sender, int message)
        {
            // The sender travels as the listener's parameter.
            Send(message, sender);
        }

        public static void SendMessage(object sender, System.Enum message)
        {
            Send(message, sender);
        }

        public static void SendMessage(System.Enum message, object parameter)
        {
            Send(message, parameter);
        }

        private static void Send(object message, object parameter)
        {
            if (!listeners.TryGetValue(message, out List<Action<object>> list))
                return;
            // Iterating a copy lets listeners add or remove listeners during dispatch without
            // breaking the loop; such changes apply from the next send.
            foreach (Action<object> listener in list.ToArray())
            {
                try
                {
                    listener(parameter);
                }
                catch (Exception e)
                {
                    // A throwing listener is logged, and the remaining listeners still run.
                    MagicDebug.DebugLogException(e);
                }
            }
        }
    }
}
