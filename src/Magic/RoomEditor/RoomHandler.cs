using System.Collections.Generic;
using UnityEngine;

namespace Magic.RoomEditor
{
    /// <summary>
    /// The rooms loaded now, and which one holds a position.
    /// </summary>
    public static class RoomHandler
    {
        private static readonly List<RoomData> rooms = new List<RoomData>();

        public static IReadOnlyList<RoomData> Rooms => rooms;

        public static void Register(RoomData room)
        {
            if (!rooms.Contains(room))
                rooms.Add(room);
        }

        public static void Unregister(RoomData room)
        {
            rooms.Remove(room);
        }

        /// <summary>
        /// Searches the given rooms, or every loaded room when none are given; null when no room
        /// holds the position.
        /// </summary>
        public static RoomData GetRoomFromPosition(Vector2 position, IReadOnlyList<RoomData> among = null)
        {
            IReadOnlyList<RoomData> search = among ?? rooms;
            for (int i = 0; i < search.Count; i++)
            {
                if (search[i] && search[i].Contains(position))
                    return search[i];
            }
            return null;
        }
    }
}
