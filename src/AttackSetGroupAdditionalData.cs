using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A modifier that a weapon carries: it is told when the weapon is chosen and around each of its
/// hits, while CanUse allows it.
/// </summary>
[Serializable]
public abstract class AttackSetGroupAdditionalData
{
    public string modifierNameTerm;
    /// <summary>
    /// The value GetModifierName last showed.
    /// </summary>
    protected float valueModifier;

    public abstract bool CanUse(MagicCustomController controller);

    public abstract void OnChoose(MagicCustomController controller);

    public abstract void OnUse(MagicCustomController controller);

    public abstract void OnBeforeHit(MagicCustomController controller, DamageReceiver receiver);

    public abstract void OnHit(MagicCustomController controller, DamageReceiver receiver, FightCollider atkCol);

    /// <summary>
    /// onDone runs once the choice is handled; weaponCategoryIndex is the slot of the weapon.
    /// </summary>
    public void OnChoose(MagicCustomController controller, int weaponCategoryIndex, Action onDone)
    {
        OnChoose(controller);
        onDone?.Invoke();
    }

    public virtual string GetModifierName(MagicCustomController controller)
    {
        return string.IsNullOrEmpty(modifierNameTerm) ? "" : I2.Loc.LocalizationManager.GetTermTranslation(modifierNameTerm);
    }

    public virtual bool CanShow()
    {
        return false;
    }
}
