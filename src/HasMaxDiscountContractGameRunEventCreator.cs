using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

/// <summary>  
/// Creator of the event when a player has the max discount contract  
/// Can be called manually or by a gameRunEvent   
/// </summary>  
public class HasMaxDiscountContractGameRunEventCreator : GameRunEventCreator
{
    /// <summary>
    /// Carries only the event value; caller and giver are ignored.
    /// </summary>
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        return new HasMaxDiscountContractGameRunEvent(eventValue);
    }
}
