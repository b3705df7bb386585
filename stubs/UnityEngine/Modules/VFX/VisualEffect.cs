// Stand-in for the game engine: a visual effect keeping the values of its asset's exposed properties and whether it plays; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public VisualEffectAsset visualEffectAsset { get; set; }

        /// <summary>Between Play (or the OnPlay event) and Stop (or OnStop).</summary>
        public bool playing { get; private set; }

        public void Play() => playing = true;
        public void Stop() => playing = false;

        /// <summary>Restarts the simulation; the property values stay.</summary>
        public void Reinit() => playing = true;

        public void SendEvent(string eventName)
        {
            if (eventName == "OnPlay")
            {
                playing = true;
            }
            else if (eventName == "OnStop")
            {
                playing = false;
            }
        }

        public bool HasFloat(string name) => Exposes(name);
        public bool HasInt(string name) => Exposes(name);

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = value;

        private bool Exposes(string name) => visualEffectAsset != null && visualEffectAsset.Exposes(name);
    }
}
