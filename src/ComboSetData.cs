/*
 * Groups a ground ComboData and an air ComboData with stick sensitivity values and optional charge
 * data. It forwards next-combo lookups to whichever combo matches the ground or air case.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComboSetData : GameData
{
    public float horizontalSensibility = 0.5f;
    public float verticalSensibility = 0.3f;

    public ComboData groundCombo;
    public ComboData airCombo;

    public bool hasChargeAttack;
    public ComboChargeData charge;


    /// <summary>
    /// Passes every argument on to groundCombo.GetNextComboElement. When no ground combo is
    /// assigned, which Unity's object bool check detects, it returns null, the same result as no
    /// match.
    /// </summary>
    public ComboData.ComboElement GetNextGroundComboElement(InputBuffer.InputData data, ComboData.ComboElement currentComboElment, List<PlayerMeleeFightComponent.CoolDownOnAttack> disabledAttacks, float availableMana, bool needTotalMana, bool ignoreManaCost, bool isRestAtk)
    {
        if (groundCombo)
        {
            return groundCombo.GetNextComboElement(data, currentComboElment, disabledAttacks, availableMana, needTotalMana, ignoreManaCost, isRestAtk);
        }
        return null;
    }

    /// <summary>
    /// Forwards the lookup to airCombo in the same way, returning null when no air combo is
    /// assigned.
    /// </summary>
    public ComboData.ComboElement GetNextAirComboElement(InputBuffer.InputData data, ComboData.ComboElement currentComboElment, List<PlayerMeleeFightComponent.CoolDownOnAttack> disabledAttacks, float availableMana, bool needTotalMana, bool ignoreManaCost, bool isRestAtk)
    {
        if (airCombo)
        {
            return airCombo.GetNextComboElement(data, currentComboElment, disabledAttacks, availableMana, needTotalMana, ignoreManaCost, isRestAtk);
        }
        return null;
    }
}
