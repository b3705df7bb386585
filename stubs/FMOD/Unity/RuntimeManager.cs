// Stand-in for FMOD for Unity: the sound system's entry point; banks counted, event instances made and buses kept by path; nothing is heard.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        private static readonly Dictionary<string, int> loadedBanks = new Dictionary<string, int>();
        private static readonly Dictionary<string, Bus> buses = new Dictionary<string, Bus>();

        /// <summary>No bank loaded; buses back at their first volume.</summary>
        internal static void Reset()
        {
            loadedBanks.Clear();
            buses.Clear();
        }

        /// <summary>Banks are counted: a bank loaded twice stays loaded until unloaded twice.</summary>
        public static void LoadBank(string bankName, bool loadSamples = false)
        {
            loadedBanks.TryGetValue(bankName, out int count);
            loadedBanks[bankName] = count + 1;
        }

        public static void UnloadBank(string bankName)
        {
            if (loadedBanks.TryGetValue(bankName, out int count))
            {
                if (count > 1)
                {
                    loadedBanks[bankName] = count - 1;
                }
                else
                {
                    loadedBanks.Remove(bankName);
                }
            }
        }

        public static EventInstance CreateInstance(FMOD.GUID guid)
        {
            return new EventInstance(guid, null);
        }

        public static EventInstance CreateInstance(string path)
        {
            return new EventInstance(default, path);
        }

        public static void PlayOneShot(FMOD.GUID guid, Vector3 position = default)
        {
            PlayOneShot(CreateInstance(guid), position);
        }

        public static void PlayOneShot(string path, Vector3 position = default)
        {
            PlayOneShot(CreateInstance(path), position);
        }

        private static void PlayOneShot(EventInstance instance, Vector3 position)
        {
            instance.set3DAttributes(position.To3DAttributes());
            instance.start();
            instance.release();
        }

        /// <summary>The instance follows the transform: its 3D position is read from it.</summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            instance.AttachTo(transform);
        }

        /// <summary>The bus with this path, the same one each time; its volume is kept.</summary>
        public static Bus GetBus(string path)
        {
            if (!buses.TryGetValue(path, out Bus bus))
            {
                bus = Bus.Create();
                buses[path] = bus;
            }
            return bus;
        }
    }
}
