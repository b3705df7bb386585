/*
 * Passes any event unless checkIfIsRareAnima is set, in which case only events flagged as rare
 * anima pass.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class UseAnimaGameRunEventFilterData : GameRunEventFilterData
{
    public bool checkIfIsRareAnima;

    protected override Type EventType
    {
        get
        {
            return typeof(UseAnimaGameRunEvent);
        }
    }

    public override bool IsEventValid(GameRunEvent evt)
    {
        UseAnimaGameRunEvent useAnimaEvt = evt as UseAnimaGameRunEvent;
        if (!checkIfIsRareAnima) return true;
        return useAnimaEvt.isRareAnima;
    }
}
