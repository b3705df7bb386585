using UnityEngine;


/// <summary>
/// Ability kinds whose implicit values start at 0 in declaration order.
/// </summary>
public enum UnrulyAbilitySet
{
    Jump,
    DoubleJump,
    Attack,
    HeavyAttack,
    Dash,
    SpecialAttack,
    FallFromOneWay,
}
