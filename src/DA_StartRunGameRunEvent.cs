using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// GameRunEvent when the player started a Run  
/// </summary>  
public class DA_StartRunGameRunEvent : GameRunEvent
{
    public int difficulty;
    public bool easyMode;

    /// <summary>
    /// Records the difficulty and easy mode chosen at run start.
    /// </summary>
    public DA_StartRunGameRunEvent(int value, int difficulty, bool easyMode) : base(value)
    {
        this.difficulty = difficulty;
        this.easyMode = easyMode;
    }
}
