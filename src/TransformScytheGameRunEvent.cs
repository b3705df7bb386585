using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player transform a scythe</para>
/// </summary>  
public class TransformScytheGameRunEvent : GameRunEvent
{

    public Flag oldScythe;

    public Flag newScythe;
    /// <summary>
    /// Stores the flags of the scythe before and after transforming.
    /// </summary>
    public TransformScytheGameRunEvent(int value, Flag oldScythe, Flag newScythe) : base(value) 
    {
        this.oldScythe = oldScythe;
        this.newScythe = newScythe;
    }
}
