/*
 * Lists the modes MiniMap can show: no map, the minimap, the full map or the teleport map.
 */
namespace Magic.RoomEditor
{
    public enum MapMode
    {
        None,
        Minimap,
        Full,
        Teleport
    }
}
