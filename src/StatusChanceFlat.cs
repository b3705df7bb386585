using System;

/// <summary>
/// A chance that holds for every hit.
/// </summary>
[Serializable]
public class StatusChanceFlat : StatusChance
{
    public override bool IsConditionValid(FightComponent fight, DamageReceiver receiver, AttackSetGroup weapon, Flag weaponFlag)
    {
        return true;
    }
}
