using System;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.Generator
{
    /// <summary>
    /// A generated level: the room picked for each slot of its descriptor and the seed it was
    /// picked with.
    /// </summary>
    public class LevelLayout : ScriptableObject
    {
        [Serializable]
        public class RoomInfo
        {
            public string sceneName;
            public bool isSecret;
            public bool isFinishRoom;
        }

        public int generationSeed;

        public LevelDescriptor usedGraph;

        public List<RoomInfo> rooms = new List<RoomInfo>();
    }
}
