/*
 * Passes an unlock-item event when the unlocked item satisfies unlockItemCheck; the null test
 * short-circuits, so other event types fail before the check runs.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class UnlockItemGameRunEventFilterData : GameRunEventFilterData
{
    public CheckFlag unlockItemCheck = new CheckFlag();

    protected override Type EventType => typeof(UnlockItemGameRunEvent);

    public override bool IsEventValid(GameRunEvent evt)
    {
        UnlockItemGameRunEvent unlockItemEvt = evt as UnlockItemGameRunEvent;
        return unlockItemEvt != null && unlockItemCheck.IsValid(unlockItemEvt.unlockedItem);
    }
}
