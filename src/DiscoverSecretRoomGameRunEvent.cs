using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.RoomEditor;
using UnityEngine;

/// <summary>
/// <para>GameRunEvent when the player discover a secret room. useful for stats</para>
/// </summary>
public class DiscoverSecretRoomGameRunEvent : GameRunEvent
{
    public string worldName;
    public RoomData secretRoomData;

    /// <summary>
    /// worldName is the level name at the time the room was discovered.
    /// </summary>
    public DiscoverSecretRoomGameRunEvent(int value,string worldName, RoomData secretRoomData) : base(value)
    {
        this.worldName = worldName;
        this.secretRoomData = secretRoomData;
    }
}
