using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary> 
/// <para>GameRunEvent when the player uses a rest attack</para>
/// </summary> 
public class UseRestAttackGameRunEvent : GameRunEvent
{
    public Flag weaponUsed;

    /// <summary>
    /// weaponUsed can be null when the caller had no FightComponent.
    /// </summary>
    public UseRestAttackGameRunEvent(int value, Flag weaponUsed) : base(value)
    {
        this.weaponUsed = weaponUsed;
    }
}
