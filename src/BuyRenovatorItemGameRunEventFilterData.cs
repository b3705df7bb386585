using Magic.Gameplay.GameRunEvents;
using System;

/// <summary>
/// Filter data for the BuyRenovatorItemGameRunEvent
/// </summary>
public class BuyRenovatorItemGameRunEventFilterData : GameRunEventFilterData
{
    protected override Type EventType => typeof(BuyRenovatorItemGameRunEvent);

    /// <summary>  
    /// Every BuyRenovatorItemGameRunEvent is valid 
    /// </summary>  
    /// <param name="evt">Event to check.</param>  
    public override bool IsEventValid(GameRunEvent evt)
    {
        // Any event of this type passes.
        bool isValid = true;
        return isValid;
    }
}
