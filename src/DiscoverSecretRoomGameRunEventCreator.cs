using Magic;
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using Magic.RoomEditor;
using UnityEngine;

/// <summary>  
/// Creator of the event when a player discovers a secret room  
/// Can be called manually by a specific SecretDoor.onPlayerDiscoverRoom action or a gameRunEvent   
/// </summary>  
public class DiscoverSecretRoomGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        // Can be called by a specific behavior, or by an event directly   
        SecretDoor secretDoor = GetSecretDoor(actionCaller);

        // If not null, just create an event with the information of the secretDoor   
        if (secretDoor != null)
        {
            // The door joins two rooms; whichever side the current layout marks as secret is the
            // one reported, otherwise the room on the other side.
            RoomData secretRoom = DALevelManager.singleton.currentLevelLayout.rooms[secretDoor.CurrentRoom.runtimeIndexInGraph].isSecret ? secretDoor.CurrentRoom : secretDoor.OtherRoom;

            // The world name is read from the level being played when the event is created, not
            // from the door.
            string worldName = DALevelManager.singleton.GetCurrentLevelInfo().levelName;
            return new DiscoverSecretRoomGameRunEvent(eventValue, worldName, secretRoom);
        }
        else
        {
            MagicDebug.DebugLogError($"Can't create ${GetType()} from a non {typeof(SecretDoor)} object caller !");
            return null;
        }
    }

    /// <summary>
    /// Accepts the door itself or any object under a controller that owns a SecretDoor behavior;
    /// returns null when neither holds.
    /// </summary>
    SecretDoor GetSecretDoor(MonoBehaviour actionCaller)
    {
        if (actionCaller is SecretDoor)
        {
            return actionCaller as SecretDoor;
        }
        else
        {
            // Searches parents, so a child object of the door's controller also resolves to the
            // door.
            MagicCustomController magicCustomController = actionCaller.GetComponentInParent<MagicCustomController>();
            if (magicCustomController != null)
            {
                return magicCustomController.GetSpecificBehaviorOrNull<SecretDoor>();
            }
        }
        return null;
    }
}
