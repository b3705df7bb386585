using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// GameRunEvent when the player has unlocked all curses  
/// </summary>  
public class AllCursesUnlockedGameRunEvent : GameRunEvent
{
    /// <summary>
    /// Only the base value is stored.
    /// </summary>
    public AllCursesUnlockedGameRunEvent(int value = 1) : base(value)
    {
    }
}
