using UnityEngine;

namespace Magic.RoomEditor
{
    /// <summary>
    /// The frieze drawn along a procedural element, such as the cable of a zip line.
    /// </summary>
    public class ProceduralKitSettingFrieze : ScriptableObject
    {
    }
}
