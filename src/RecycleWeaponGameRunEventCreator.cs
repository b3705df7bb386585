using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

/// <summary>  
/// Creator of the event when a player recycle a weapon  
/// Can be called manually by a RecycleMenuUI object or a gameRunEvent   
/// </summary>  
public class RecycleWeaponGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        // Can be called by the RecycleMenuUI, or by event
        // Uses the last weapon recycled saved on the player's melee component
        PlayerMeleeFightComponent meleeComponent = null;
        // The recycled weapon is taken from the first player's melee component, whatever the
        // caller is.
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out meleeComponent);

        if (meleeComponent != null)
        {
            // The value is always 1 here; the eventValue passed in is not used.
            return new RecycleWeaponGameRunEvent(1, meleeComponent.LastRecycledWeapon);
        }
        else
        {
            MagicDebug.DebugLogError("Can't create recycle event from a non RecycleMenuUI element !");
            return null;
        }
        
    }

}
