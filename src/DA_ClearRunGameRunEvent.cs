/*
 * Carries the outcome of a finished run: difficulty, easy mode flag, elapsed timer and whether the
 * run succeeded, next to the base event value.
 */
using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// GameRunEvent when the player has cleared the Run  
/// </summary>  
public class DA_ClearRunGameRunEvent : GameRunEvent
{
    public int difficulty;
    public bool easyMode;
    public float timer;
    public bool succeed;

    public DA_ClearRunGameRunEvent(int value, int difficulty, bool easyMode, float timer, bool succeed) : base(value)
    {
        this.difficulty = difficulty;
        this.timer = timer;
        this.succeed = succeed;
        this.easyMode = easyMode;
    }
}
