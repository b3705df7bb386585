using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// GameRunEvent when the player has collected a pickable object  
/// </summary>  
public class CollectPickableGameRunEvent : GameRunEvent
{
    public PickableObjectData pickableData;

    /// <summary>
    /// Keeps the collected pickable's data alongside the value.
    /// </summary>
    public CollectPickableGameRunEvent(int value, PickableObjectData pickableObjData) : base(value)
    {
        pickableData = pickableObjData;
    }
}
