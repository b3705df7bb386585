using Magic.Gameplay.GameRunEvents;
using System;
using UnityEngine;

/// <summary>
/// Filter data for the ClearArenaGameRunEvent
/// </summary>
public class ClearArenaGameRunEventFilterData : GameRunEventFilterData
{
    public CheckArena arenaCheck = new CheckArena();
    public FloatValueCheckList timeToClearCheck=new FloatValueCheckList();

    protected override Type EventType => typeof(ClearArenaGameRunEvent);

    /// <summary>  
    /// From the base GameRunEvent, check if it is a ClearArenaGameRunEvent and call the ArenaCheck and TimeToClearCheck 
    /// </summary>  
    /// <param name="evt">Event to check.</param>  
    public override bool IsEventValid(GameRunEvent evt)
    {
        ClearArenaGameRunEvent clearArenaEvt = evt as ClearArenaGameRunEvent;
        // Both the arena check and the time-to-clear check must pass; an event of another type
        // fails.
        return (clearArenaEvt != null && arenaCheck.IsValid(clearArenaEvt.arenaData) && timeToClearCheck.IsValid(clearArenaEvt.timeToClear));
    }

    /// <summary>
    /// Check list for the arena
    /// </summary>
    [Serializable]
    public class CheckArena : CheckList<ArenaSeed>
    {
    }
}
