using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// GameRunEvent when the player has level up  
/// </summary>  
public class LevelUpGameRunEvent : GameRunEvent
{
    /// <summary>
    /// Only the base value is stored.
    /// </summary>
    public LevelUpGameRunEvent(int value) : base(value)
    {
    }
}
