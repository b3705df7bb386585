using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player clears an arena. Can be configured to call when clearing an encounter.</para>
/// </summary>  
public class ClearArenaGameRunEvent : GameRunEvent
{
    public ArenaSeed arenaData;

    public float timeToClear;

    /// <summary>
    /// timeToClear is what ClearArenaGameRunEventFilterData compares against its time checks.
    /// </summary>
    public ClearArenaGameRunEvent(int value,ArenaSeed arenaCleared,float timeToClear) : base(value)
    {
        this.value = value;
        arenaData = arenaCleared;
        this.timeToClear = timeToClear;
    }
}
