using System;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.Generator
{
    /// <summary>
    /// How a level is generated: its room slots in order, each with the room scenes it may take
    /// and their weights.
    /// </summary>
    public class LevelDescriptor : ScriptableObject
    {
        [Serializable]
        public class RoomCandidate
        {
            public string sceneName;
            public int weight = 1;
        }

        [Serializable]
        public class RoomSlot
        {
            public List<RoomCandidate> candidates = new List<RoomCandidate>();
            public bool isSecret;
            public bool isFinishRoom;
        }

        public List<RoomSlot> slots = new List<RoomSlot>();
    }
}
