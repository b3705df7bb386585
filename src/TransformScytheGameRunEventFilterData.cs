/*
 * Matches scythe transformation events when the scythe flag from before the transformation passes
 * oldScytheFlagCheck and the flag from after it passes newScytheFlagCheck.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class TransformScytheGameRunEventFilterData : GameRunEventFilterData
{
    public CheckFlag oldScytheFlagCheck = new CheckFlag();
    public CheckFlag newScytheFlagCheck = new CheckFlag();

    protected override Type EventType
    {
        get
        {
            return typeof(TransformScytheGameRunEvent);
        }
    }

    public override bool IsEventValid(GameRunEvent evt)
    {
        TransformScytheGameRunEvent transformScytheEvent = evt as TransformScytheGameRunEvent;
        // Events of any other type are rejected before either flag check runs.
        if (transformScytheEvent == null) return false;

        return oldScytheFlagCheck.IsValid(transformScytheEvent.oldScythe) &&
            newScytheFlagCheck.IsValid(transformScytheEvent.newScythe);
    }

}
