using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

/// <summary>  
/// Creator of the event when a player upgrade a weapon  
/// Can be called manually by a ForgeUI object or a gameRunEvent   
/// </summary>  
public class UpgradeWeaponGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        // Can be called by a ForgeUI object, or by event
        ForgeUI upgradeWeapon = actionCaller as ForgeUI;
        // A non-ForgeUI caller still produces an event, with a null weapon info.
        return new UpgradeWeaponGameRunEvent(eventValue, upgradeWeapon?.CurrentWeaponInfo);
    }
}
