namespace Magic.RoomEditor
{
    /// <summary>
    /// An object placed in a room's doorway, taken away while the doorway is closed or hides a
    /// secret room.
    /// </summary>
    public interface IDoorDisable
    {
        void DisableInDoor(RoomData roomData, bool isSecret = false);

        void EnableInDoor(RoomData roomData);
    }
}
