/*
 * Each room keeps its rectangle relative to its own transform and stores its tiles sparsely by
 * cell. It registers with RoomHandler while enabled, so position lookups find only active rooms.
 * SetTile with NONE deletes the entry, so GetTile's NONE means either an empty cell or one never
 * set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Magic.RoomEditor
{
    /// <summary>
    /// A room of a level: its area in the world, its grid of tiles (one cell a world unit from
    /// the area's corner) and its place in the generated layout. Registered with RoomHandler
    /// while enabled.
    /// </summary>
    public class RoomData : MonoBehaviour
    {
        public Rect area = new Rect(0f, 0f, 32f, 18f);

        public float cellSize = 1f;

        public int roomCategory;

        public int runtimeIndexInGraph;

        public int runtimeLayoutIndex;

        public bool isSecret;

        private readonly Dictionary<Vector2Int, TileType> tiles = new Dictionary<Vector2Int, TileType>();

        /// <summary>
        /// The area moves with the transform: with the transform at (10,5) and the default area,
        /// the world rect runs from (10,5) to (42,23).
        /// </summary>
        public Rect WorldArea => new Rect(area.x + transform.position.x, area.y + transform.position.y, area.width, area.height);

        protected virtual void OnEnable()
        {
            RoomHandler.Register(this);
        }

        protected virtual void OnDisable()
        {
            RoomHandler.Unregister(this);
        }

        public bool Contains(Vector2 position)
        {
            return WorldArea.Contains(position);
        }

        public bool IsOutOfRoom(Vector3 position)
        {
            return !Contains(position);
        }

        public Vector2Int WorldToCell(Vector3 position)
        {
            Vector2 local = (Vector2)position - WorldArea.position;
            // Flooring keeps positions left of or below the corner in negative cells: local x -0.5
            // with cellSize 1 gives cell -1, not 0.
            return new Vector2Int(Mathf.FloorToInt(local.x / cellSize), Mathf.FloorToInt(local.y / cellSize));
        }

        public Vector3 CellToWorld(Vector2Int cell)
        {
            // Returns the cell's centre, so WorldToCell of the result gives back the same cell.
            return WorldArea.position + new Vector2((cell.x + 0.5f) * cellSize, (cell.y + 0.5f) * cellSize);
        }

        public TileType GetTile(Vector2Int cell)
        {
            return tiles.TryGetValue(cell, out TileType type) ? type : TileType.NONE;
        }

        public void SetTile(Vector2Int cell, TileType type)
        {
            if (type == TileType.NONE)
                tiles.Remove(cell);
            else
                tiles[cell] = type;
        }
    }
}
