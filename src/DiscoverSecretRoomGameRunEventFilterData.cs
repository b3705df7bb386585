/*
 * Matches secret-room discovery events when both the world name and the discovered room's data
 * pass their configured checks, tested in that order.
 */
using Magic.Gameplay.GameRunEvents;
using Magic.RoomEditor;
using System;

public class DiscoverSecretRoomGameRunEventFilterData : GameRunEventFilterData
{
    public CheckStringList worldNameCheck = new CheckStringList();
    public CheckRoomData roomDataCheck = new CheckRoomData();

    protected override Type EventType => typeof(DiscoverSecretRoomGameRunEvent);

    public override bool IsEventValid(GameRunEvent evt)
    {
        DiscoverSecretRoomGameRunEvent discoverSecretRoomEvt = evt as DiscoverSecretRoomGameRunEvent;
        if (discoverSecretRoomEvt == null) return false;

        return worldNameCheck.IsValid(discoverSecretRoomEvt.worldName) && roomDataCheck.IsValid(discoverSecretRoomEvt.secretRoomData);
    }

    /// <summary>
    /// Non-generic serializable subclass of CheckList&lt;RoomData&gt;, used as the declared type of
    /// roomDataCheck.
    /// </summary>
    [Serializable]
    public class CheckRoomData : CheckList<RoomData> { }
}
