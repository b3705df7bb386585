using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// GameRunEvent when the player has bought the max discount contract   
/// </summary>  
public class HasMaxDiscountContractGameRunEvent : GameRunEvent
{
    /// <summary>
    /// Only the base value is stored.
    /// </summary>
    public HasMaxDiscountContractGameRunEvent(int value) : base(value)
    {
    }
}
