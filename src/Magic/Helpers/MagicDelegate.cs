using System;

namespace Magic.Helpers
{
    public static class MagicDelegate
    {
        /// <summary>
        /// Adds method to listeners once (register) or takes it out (not register).
        /// </summary>
        public static void RegisterDelegate<T>(ref T listeners, T method, bool register) where T : Delegate
        {
            listeners = (T)Delegate.Remove(listeners, method);
            if (register)
                listeners = (T)Delegate.Combine(listeners, method);
        }
    }
}
