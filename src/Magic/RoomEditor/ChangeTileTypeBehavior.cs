using System.Collections.Generic;
using UnityEngine;

namespace Magic.RoomEditor
{
    /// <summary>
    /// Changes the tiles of the room under given world positions, remembering what each cell
    /// held so that removing the added type gives the cell back.
    /// </summary>
    public class ChangeTileTypeBehavior : MagicBehavior
    {
        private readonly Dictionary<Vector2Int, TileType> previous = new Dictionary<Vector2Int, TileType>();

        /// <summary>
        /// With keepPrevious false, a later removal leaves the cell empty instead of restoring it.
        /// </summary>
        public void AddTileAtPos(TileType type, Vector3 pos, bool keepPrevious = true)
        {
            RoomData room = RoomHandler.GetRoomFromPosition(pos);
            if (room == null)
                return;
            Vector2Int cell = room.WorldToCell(pos);
            if (!previous.ContainsKey(cell))
                previous[cell] = keepPrevious ? room.GetTile(cell) : TileType.NONE;
            room.SetTile(cell, type);
        }

        /// <summary>
        /// Only a cell that holds the given type is changed.
        /// </summary>
        public void RemoveTileAtPos(Vector3 pos, TileType type)
        {
            RoomData room = RoomHandler.GetRoomFromPosition(pos);
            if (room == null)
                return;
            Vector2Int cell = room.WorldToCell(pos);
            if (room.GetTile(cell) != type)
                return;
            room.SetTile(cell, previous.TryGetValue(cell, out TileType before) ? before : TileType.NONE);
            previous.Remove(cell);
        }
    }
}
