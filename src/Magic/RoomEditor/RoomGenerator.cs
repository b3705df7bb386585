using UnityEngine;

namespace Magic.RoomEditor
{
    /// <summary>
    /// A step of room generation, run on a room once its scene is loaded.
    /// </summary>
    public abstract class RoomGenerator : MonoBehaviour
    {
        public abstract void Generate(RoomData roomData, EditorRoomData editorRoomData);
    }
}
