// Stand-in for the game engine: keeps the animator's parameters and the state each layer plays; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> integers = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        /// <summary>
        /// Nothing here consumes a set trigger, so it stays set until ResetTrigger; in Unity, a
        /// transition that fires on a trigger clears it.
        /// </summary>
        private readonly HashSet<int> triggers = new HashSet<int>();
        private readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
        private float animatorSpeed = 1f;

        private class LayerState
        {
            public string name;
            public float normalizedAtMark;
            public float markTime;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>True once it has a controller on an active object.</summary>
        public bool isInitialized => runtimeAnimatorController != null && gameObject.activeInHierarchy;

        /// <summary>Changing the speed keeps the progress made so far at the old speed.</summary>
        public float speed
        {
            get => animatorSpeed;
            set
            {
                foreach (LayerState layer in layers.Values)
                {
                    layer.normalizedAtMark = NormalizedTime(layer);
                    layer.markTime = Time.time;
                }
                animatorSpeed = value;
            }
        }

        /// <summary>The CRC-32 of the name, as the engine computes it.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (char c in name)
            {
                crc ^= (byte)c;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            int hash = (int)~crc;
            lock (names)
            {
                names[hash] = name;
            }
            return hash;
        }

        /// <summary>
        /// Any name or id is stored. Unity warns when the controller has no such parameter, and
        /// here no parameter value ever moves a layer to another state.
        /// </summary>
        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;

        public void SetInteger(string name, int value) => integers[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => integers[id] = value;
        public int GetInteger(int id) => integers.TryGetValue(id, out int value) ? value : 0;

        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out bool value) ? value : triggers.Contains(id);

        public void SetTrigger(string name) => triggers.Add(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);
        public void ResetTrigger(string name) => triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => triggers.Remove(id);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            EnterState(stateName, layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            EnterState(NameOf(stateNameHash), layer, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!layers.TryGetValue(layerIndex, out LayerState layer))
            {
                // A layer that was never played has no state here, while in Unity a layer with a
                // controller starts in its default state.
                return new AnimatorStateInfo(null, 0f);
            }
            return new AnimatorStateInfo(layer.name, NormalizedTime(layer));
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (!layers.TryGetValue(layerIndex, out LayerState layer))
            {
                return new AnimatorClipInfo[0];
            }
            return new[] { new AnimatorClipInfo(ClipOf(layer.name)) };
        }

        private static string NameOf(int hash)
        {
            lock (names)
            {
                return names.TryGetValue(hash, out string name) ? name : hash.ToString();
            }
        }

        private void EnterState(string stateName, int layerIndex, float normalizedTime)
        {
            // A layer of -1 is taken as layer 0, while Unity plays the first state of that name
            // found on any layer.
            int index = layerIndex < 0 ? 0 : layerIndex;
            if (!layers.TryGetValue(index, out LayerState layer))
            {
                layer = new LayerState();
                layers[index] = layer;
            }
            else if (layer.name == stateName && float.IsNegativeInfinity(normalizedTime))
            {
                return;
            }
            layer.name = stateName;
            layer.normalizedAtMark = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            layer.markTime = Time.time;
        }

        private float NormalizedTime(LayerState layer)
        {
            return layer.normalizedAtMark + (Time.time - layer.markTime) * animatorSpeed / ClipOf(layer.name).length;
        }

        /// <summary>The controller's clip named as the state; a state without one lasts the default clip length.</summary>
        private AnimationClip ClipOf(string stateName)
        {
            AnimationClip[] clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : null;
            if (clips != null)
            {
                foreach (AnimationClip clip in clips)
                {
                    if (clip != null && clip.name == stateName)
                    {
                        return clip;
                    }
                }
            }
            return new AnimationClip { name = stateName };
        }
    }
}
