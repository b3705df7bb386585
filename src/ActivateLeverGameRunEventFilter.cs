/*
 * Accepts an event only when it is non-null and its value equals the configured leverNumber.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class ActivateLeverGameRunEventFilter : GameRunEventFilterData
{
    public int leverNumber;

    protected override Type EventType => typeof(ActivateLeverGameRunEvent);

    public override bool IsEventValid(GameRunEvent evt)
    {
        return (evt != null && evt.value == leverNumber); 
    }
}
