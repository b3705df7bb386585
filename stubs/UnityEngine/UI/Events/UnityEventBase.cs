// Stand-in for the game engine: the base of UI events, holding the listeners added in code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        /// <summary>A copy, so that listeners may add or remove listeners while the event runs.</summary>
        protected Delegate[] Calls => listeners.ToArray();

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }
}
