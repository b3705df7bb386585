using System;
using DefaultNamespace.General;
using Magic.RoomEditor;

/// <summary>
/// Follows which room its controller stands in, checked each fixed step, and raises
/// OnRoomChanged with the new room when it changes.
/// </summary>
public class RoomChangeDetector : MagicBehavior, IOnEnable, IOnFixedUpdate
{
    public RoomData myRoom;

    public Action<RoomData> OnRoomChanged;

    public void OnEnableBehavior()
    {
        Refresh();
    }

    public void OnFixedUpdate()
    {
        Refresh();
    }

    public void Refresh()
    {
        RoomData room = RoomHandler.GetRoomFromPosition((controller ? controller.transform : transform).position);
        if (room == null || room == myRoom)
            return;
        myRoom = room;
        OnRoomChanged?.Invoke(room);
    }

    /// <summary>
    /// The player's room is the level's current room.
    /// </summary>
    public static void OnPlayerChangedRoom(RoomData room)
    {
        if (LevelManager.singleton)
            LevelManager.singleton.EnterRoom(room);
    }
}
