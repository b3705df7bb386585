using UnityEngine;

namespace Magic.RoomEditor
{
    /// <summary>
    /// What the room editor knows of a room while generating it: its scene and its size in cells.
    /// </summary>
    public class EditorRoomData : ScriptableObject
    {
        public string sceneName;

        public Vector2Int size;
    }
}
