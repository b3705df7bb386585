using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// Creator of the event when a player transform a weapon 
/// Can be called manually by a ForgeTransformWeaponUI or ScytheSelectionModuleUI object or a gameRunEvent 
/// </summary>
public class TransformScytheGameRunEventCreator : GameRunEventCreator
{
    /// <summary>
    /// Both accepted UI callers expose OldWeapon and NewWeapon, so the event is built the same way
    /// from either; any other caller yields null after logging.
    /// </summary>
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        // Can be called by a ForgeTransformWeaponUI object, or by event
        if (actionCaller is ForgeTransformWeaponUI transformWeapon)
        {
            return new TransformScytheGameRunEvent(eventValue, transformWeapon.OldWeapon, transformWeapon.NewWeapon);
        }
        // Can be called by a ScytheSelectionModuleUI object, or by event
        else if (actionCaller is ScytheSelectionModuleUI scytheSelection)
        {
            return new TransformScytheGameRunEvent(eventValue, scytheSelection.OldWeapon, scytheSelection.NewWeapon);
        }
        else
        {
            MagicDebug.DebugLogError("Can't create Transform scythe event if it's not called by ForgeTransformWeaponUI or ScytheSelectionModuleUI !");
        }

        return null;
    }
   
}
