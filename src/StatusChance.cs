using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A chance, from 0 to 1, that a hit triggers a status, counted when its condition holds.
/// </summary>
[Serializable]
public abstract class StatusChance
{
    public float chance = 1f;

    public abstract bool IsConditionValid(FightComponent fight, DamageReceiver receiver, AttackSetGroup weapon, Flag weaponFlag);
}
