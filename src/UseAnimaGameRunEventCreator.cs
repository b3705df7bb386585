using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

/// <summary>  
/// Creator of the event when a player uses an Anima Gland  
/// Can be called manually by a MagicBehavior object or a gameRunEvent   
/// </summary>  
public class UseAnimaGameRunEventCreator : GameRunEventCreator
{
    // Is the rare anima used  
    public bool isRareAnima = false;

    /// <summary>
    /// The caller must be a MagicBehavior whose controller has an AnimaManager child; a different
    /// caller throws on the cast result.
    /// </summary>
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        // Can be called when an event is send   
        // Can be called by the anima gland item (when it use the item)  
        AnimaManager animaManager = (actionCaller as MagicBehavior).controller.GetComponentInChildren<AnimaManager>();
        // The event value is the healing amount truncated to int, using the permanent damage
        // healing amount for rare anima; eventValue is ignored.
        return new UseAnimaGameRunEvent((int)(isRareAnima ? animaManager.data.GetPermanentDamageHealingAmount(animaManager.controller) : animaManager.data.GetHealingAmount(animaManager.controller)), isRareAnima);
    }
}
