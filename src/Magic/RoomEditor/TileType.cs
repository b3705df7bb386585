/*
 * Lists the tile kinds: none, tile, one-way platform and effector.
 */
namespace Magic.RoomEditor
{
    public enum TileType
    {
        NONE,
        TILE,
        OneWayPlatform,
        EFFECTOR
    }
}
