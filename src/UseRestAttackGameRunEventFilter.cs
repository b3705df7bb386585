/*
 * Passes a rest-attack event when the weapon it reports satisfies weaponUsedCheck; any other event
 * type is rejected without running the check.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class UseRestAttackGameRunEventFilter : GameRunEventFilterData
{
    public CheckFlag weaponUsedCheck = new CheckFlag();

    protected override Type EventType => typeof(UseRestAttackGameRunEvent);

    public override bool IsEventValid(GameRunEvent evt)
    {
        UseRestAttackGameRunEvent useRestAttackEvt = evt as UseRestAttackGameRunEvent;
        if (useRestAttackEvt == null)
            return false;
        return weaponUsedCheck.IsValid(useRestAttackEvt.weaponUsed);
    }
}
