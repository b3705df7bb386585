/*
 * A singleton asset that turns a LevelDescriptor into a new LevelLayout. It seeds a CYVATRARandom
 * with the given seed, walks the descriptor's slots in order, and keeps one candidate room per
 * slot, picked by weight. The Settings block holds a seed, whether it is initialized, and a debug
 * seed with its flag; Generate itself uses only its seed argument.
 */
using System;
using Magic.Helpers;
using UnityEngine;

namespace Magic.Generator
{
    /// <summary>
    /// Builds a level layout from its descriptor with the run's seeded random.
    /// </summary>
    public class LevelGenerator : SingletonScriptableObject<LevelGenerator>
    {
        [Serializable]
        public class Settings
        {
            public int seed;
            public bool seedValueIsInitialized;
            public bool IsDebugSeed;
            public int DebugSeed;

            public void RandomizeSeed()
            {
                // Next(1, int.MaxValue) excludes the upper bound, so the seed lies in
                // 1..int.MaxValue-1 and is never 0.
                seed = new System.Random().Next(1, int.MaxValue);
            }
        }

        public Settings settings = new Settings();

        public Settings GetSettings => settings;

        /// <summary>
        /// The same descriptor and seed always give the same rooms: each slot draws one candidate
        /// by weight, in slot order.
        /// </summary>
        public LevelLayout Generate(LevelDescriptor descriptor, int seed)
        {
            LevelLayout layout = CreateInstance<LevelLayout>();
            layout.name = descriptor.name;
            layout.generationSeed = seed;
            layout.usedGraph = descriptor;
            CYVATRARandom random = new CYVATRARandom(true, seed);
            foreach (LevelDescriptor.RoomSlot slot in descriptor.slots)
            {
                LevelDescriptor.RoomCandidate picked = Pick(slot, random);
                // A slot with no positive weight adds no room, so the layout can hold fewer rooms
                // than the descriptor has slots.
                if (picked == null)
                    continue;
                layout.rooms.Add(new LevelLayout.RoomInfo
                {
                    sceneName = picked.sceneName,
                    isSecret = slot.isSecret,
                    isFinishRoom = slot.isFinishRoom
                });
            }
            return layout;
        }

        private static LevelDescriptor.RoomCandidate Pick(LevelDescriptor.RoomSlot slot, CYVATRARandom random)
        {
            int total = 0;
            // Negative weights count as 0, so they never shrink the total.
            foreach (LevelDescriptor.RoomCandidate candidate in slot.candidates)
                total += Mathf.Max(0, candidate.weight);
            if (total <= 0)
                return null;
            int roll = random.GetRandomInt(1, total);
            // Walks the cumulative weights. With weights 2, 0, 3 and a roll of 3, the roll drops
            // to 1, stays at 1, then reaches -2 at the third candidate, which is returned.
            foreach (LevelDescriptor.RoomCandidate candidate in slot.candidates)
            {
                roll -= Mathf.Max(0, candidate.weight);
                if (roll <= 0)
                    return candidate;
            }
            return null;
        }
    }
}
