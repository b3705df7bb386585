using Magic.Gameplay.GameRunEvents;
using System;
using UnityEngine;

/// <summary>  
/// <para> GamerunEvent when a secondary weapon/item is unlocked through a step in the Forge Console</para> 
/// </summary>  
public class UnlockItemGameRunEvent : GameRunEvent
{
    public Flag unlockedItem;

    /// <summary>
    /// Stores the flag of the unlocked item.
    /// </summary>
    public UnlockItemGameRunEvent(int value, Flag unlockedItem) : base(value)
    {
        this.unlockedItem = unlockedItem;
    }
}
