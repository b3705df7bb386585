using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player uses an Anima Gland</para>
/// </summary>  
public class UseAnimaGameRunEvent : GameRunEvent
{
    public bool isRareAnima;

    /// <summary>
    /// The value holds the amount healed.
    /// </summary>
    public UseAnimaGameRunEvent(int value, bool isRareAnimaUsed) : base(value) 
    {
        isRareAnima = isRareAnimaUsed;
    }
}
