using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// GameRunEvent when the player has unlocked all CodexEntries  
/// </summary>  
public class AllCodexEntriesGameRunEvent : GameRunEvent
{
    /// <summary>
    /// Only the base value is stored.
    /// </summary>
    public AllCodexEntriesGameRunEvent(int value) : base(value)
    {
    }
}
