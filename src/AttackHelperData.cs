/*
 * Per-weapon parameter lookup for attack helpers. Subclasses provide the list; the first entry
 * whose weapon list contains the flag wins, and attacks can be excluded per entry.
 */
using Magic;
using System.Collections.Generic;
using UnityEngine;

public abstract class AttackHelperData<T> : AttackHelperDataBase where T : AttackHelperDataBase.ParamsByWeapon
{
    protected abstract List<T> ParamsByWeapons { get; }

    public T GetParamsForWeapon(Flag weapon)
    {
        foreach (T paramByWeapon in ParamsByWeapons)
        {
            if (paramByWeapon.concernedWeapons.Contains(weapon))
            {
                return paramByWeapon;
            }
        }
        // No entry covers this weapon; callers treat null as disabled.
        return null;
    }

    public bool IsAttackAuthorized(T paramsByWeapon, Attack currentAtk)
    {
        return !paramsByWeapon.forbiddenAttacks.Contains(currentAtk);
    }
}
