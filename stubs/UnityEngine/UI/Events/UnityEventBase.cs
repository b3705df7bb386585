// Stand-in for the game engine: the base of UI events, holding the listeners added in code; an instantiated copy keeps them, as the engine keeps a prefab's persistent listeners.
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

        /// <summary>A new event of the same kind whose listeners are these, each passed through remap.</summary>
        internal UnityEventBase CopyWith(Func<Delegate, Delegate> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate call in listeners)
            {
                copy.listeners.Add(remap(call));
            }
            return copy;
        }
    }
}
