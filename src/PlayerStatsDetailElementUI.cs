/*
 * Fills one row of the player stats panel with text read from the first spawned player's
 * components and from global data modifiers. UpdateValue dispatches on valueType to one routine
 * per stat. The simple stats write simpleValueText. The critical, pierce and backstab rows write
 * damageValueText, then pass the matching status behavior to UpdateStatusChance, which fills three
 * weapon-slot chance texts and dims their canvas groups. When a required component or status is
 * absent, a routine writes a fixed zero or default text instead.
 */
using Magic.Helpers;
using TMPro;
using UnityEngine;

public class PlayerStatsDetailElementUI : MonoBehaviour
{
    public enum EElementType
    {
        SIMPLE,
        MULTI,
    }

    /// <summary>
    /// Selects which private routine UpdateValue runs; each member maps to one Update method.
    /// </summary>
    public enum EEffect
    {
        Defense,
        ManaRegen,
        AnimalHeal,
        AnimaPure, 
        CooldownReduc,
        ManacostReduc,
        DashCdReduc,
        Critical,
        Pierce,
        BackStab,
    }

    public EElementType elementType;
    public EEffect valueType;

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI simpleValueText;
    /// <summary>
    /// UpdateStatusChance indexes this 0 to 2 for the normal, first additional and second
    /// additional weapon slots, so it needs at least three entries.
    /// </summary>
    public TextMeshProUGUI[] chanceValuesText;
    public TextMeshProUGUI damageValueText;
    /// <summary>
    /// Parallel to chanceValuesText: the fallback loops index this array with chanceValuesText's
    /// indices, so it must be at least as long.
    /// </summary>
    public CanvasGroup[] chanceCanvasGroup;

    /// <summary>
    /// Alpha given to a chance slot that is empty, holds a mana attack or has a zero chance; an
    /// active slot gets alpha 1.
    /// </summary>
    public float disableAlpha = 0.5f;

    /// <summary>
    /// Localization term whose translation is used as a format string, receiving the rounded amount
    /// as its only argument.
    /// </summary>
    [I2Term] public string healValuePrefix;

    /// <summary>
    /// Supplies the bonus shown in damageValueText; the GUID of pierceStatusData identifies the
    /// matching active status on the player.
    /// </summary>
    public IncreaseDamageMasterStrikeGameAction pierceDamageData;
    public GenericStatusData pierceStatusData;

    public IncreaseDamageBackstabStatusGameAction backstabDamageData;
    public GenericStatusData backstabStatusData;

    /// <summary>
    /// The player is needed first: every routine except the two modifier sums starts from
    /// PlayerSpawner.GetFirstPlayer().controller.
    /// </summary>
    public void UpdateValue()
    {
        switch(valueType)
        {
            case EEffect.Defense:
                UpdateDefense();
                break;
            case EEffect.ManaRegen:
                UpdateManaRegen();
                break;
            case EEffect.AnimalHeal:
                UpdateAnimaHeal();
                break;
            case EEffect.AnimaPure:
                UpdateAnimaPure();
                break;
            case EEffect.CooldownReduc:
                UpdateCooldownReduc();
                break;
            case EEffect.ManacostReduc:
                UpdateManacostReduc();
                break;
            case EEffect.DashCdReduc:
                UpdateDashCdReduc();
                break;
            case EEffect.Critical:
                UpdateCritical();
                break;
            case EEffect.Pierce:
                UpdatePierce();
                break;
            case EEffect.BackStab:
                UpdateBackStab();
                break;
        }
    }

    private void UpdateDefense()
    {
        MagicCustomController player = PlayerSpawner.GetFirstPlayer().controller;

        if (player.TryGetSpecificBehavior(out ClassicHealthManager health))
        {
            // The handle is evaluated for this player, and the float is printed with default
            // formatting rather than the rounded formats used by the other rows.
            float value = health.allData.CurrentData.defenseHandle.GetValue(player);
            simpleValueText.SetText(value.ToString());
        }
        else
            simpleValueText.SetText("0");
    }

    private void UpdateManaRegen()
    {
        MagicCustomController player = PlayerSpawner.GetFirstPlayer().controller;

        if (player.TryGetSpecificBehavior(out ManaManager mana))
        {
            // The shown regen is the bonus handle times refillSpeed, rounded to whole units: a
            // bonus of 1.5 with refillSpeed 10 shows "15 /s".
            float value = mana.allData.CurrentData.bonusManaRegenHandle.GetValue(player) * mana.allData.CurrentData.refillSpeed;
            simpleValueText.SetText(value.ToString("0") + " /s");
        }
        else
            simpleValueText.SetText("0 /s");
    }

    public void UpdateAnimaHeal()
    {
        MagicCustomController player = PlayerSpawner.GetFirstPlayer().controller;

        // Stays 0 when no AnimaManager is found, so the formatted text still shows a zero amount.
        float value = 0;
        if (player.TryGetSpecificBehavior(out AnimaManager animaManager))
        {
            value = animaManager.data.healingAmountHandle.GetValue(player);
        }

        simpleValueText.SetText(string.Format(I2.Loc.LocalizationManager.GetTermTranslation(healValuePrefix), value.ToString("0")));
    }

    public void UpdateAnimaPure()
    {
        MagicCustomController player = PlayerSpawner.GetFirstPlayer().controller;

        float value = 0;
        if (player.TryGetSpecificBehavior(out AnimaManager animaManager))
        {
            value = animaManager.data.permanentDamageHealingHandle.GetValue(player);
        }

        simpleValueText.SetText(string.Format(I2.Loc.LocalizationManager.GetTermTranslation(healValuePrefix), value.ToString("0")));
    }

    private void UpdateCooldownReduc()
    {
        float result = 0;
        // Adds up the float value of every modifier, across all active modifier groups, whose
        // touchedVariable equals the cooldown path exactly; matches are additive and other paths
        // are ignored.
        for (int i = 0; i < SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers.Count; i++)
        {
            for (int j = 0; j < SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers[i].modifiers.Count; j++)
            {
                if (SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers[i].modifiers[j].touchedVariable == "CooldownHoldAttackData/Cooldown")
                    result += SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers[i].modifiers[j].floatVariable.value;
            }
        }

        // The sign comes from the sum and the magnitude from Mathf.Abs: -10 gives "-10%", 5 gives
        // "+5%", and a total of 0 takes the "-" branch, giving "-0%".
        simpleValueText.SetText($"{((result <= 0) ? "-" : "+")}{Mathf.Abs(result)}%");
    }

    private void UpdateManacostReduc()
    {
        float result = 0;
        for (int i = 0; i < SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers.Count; i++)
        {
            for (int j = 0; j < SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers[i].modifiers.Count; j++)
            {
                // Same summation as UpdateCooldownReduc, matching the combo mana cost path
                // instead.
                if (SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers[i].modifiers[j].touchedVariable == "ComboData/manaCost")
                    result += SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers[i].modifiers[j].floatVariable.value;
            }
        } 

        simpleValueText.SetText($"{((result <= 0) ? "-" : "+")}{Mathf.Abs(result)}%");
    }

    private void UpdateDashCdReduc()
    {
        MagicCustomController player = PlayerSpawner.GetFirstPlayer().controller;

        if (player.TryGetSpecificBehavior(out ClassicDashHandler dash))
        {
            float value = dash.allData.CurrentData.cooldown.GetValue(player);
            // The "0.##" format keeps up to two decimals and drops trailing zeros: 1.5 shows "1.5
            // sec" and 2 shows "2 sec".
            simpleValueText.SetText(value.ToString("0.##")+ " sec");
        }
        else
            simpleValueText.SetText("0 s");
    }

    public void UpdateCritical()
    {
        MagicCustomController player = PlayerSpawner.GetFirstPlayer().controller;

        // Both components are required: the status list supplies the critical effect, and the
        // melee component supplies the equipped weapons for the chance lookup.
        if (player.TryGetSpecificBehavior(out StatusBehavior statusBehavior) && player.TryGetSpecificBehavior(out PlayerMeleeFightComponent playerMeleeFight))
        {
            for (int i = 0; i < statusBehavior.AllEffects.Count; i++)
            {
                // Uses the first CriticalStatuBehavior found in the effect list and returns after
                // filling it, so any later one is not read.
                if (statusBehavior.AllEffects[i] is CriticalStatuBehavior criticalStatu)
                {
                    float criticalMultiplier = criticalStatu.MyStatuData.critMultiplicatorHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller);
                    // A multiplier of 1.5 is shown as "150%".
                    damageValueText.text = (criticalMultiplier * 100f).ToString("0") + "%";
                    
                    UpdateStatusChance(criticalStatu, playerMeleeFight);
                    return;
                }
            }
        }

        // Default text shown when the player lacks either component or has no critical status; all
        // three chance slots are zeroed and dimmed.
        damageValueText.SetText("200%");
        for (int i = 0; i < chanceValuesText.Length; i++)
        {
            chanceValuesText[i].SetText("0%");
            chanceCanvasGroup[i].alpha = disableAlpha;
        }
    }

    private void UpdatePierce()
    {
        MagicCustomController player = PlayerSpawner.GetFirstPlayer().controller;

        // The bonus is written before the status check, so it appears even when the pierce status
        // is not active.
        damageValueText.SetText("+" + pierceDamageData.masterStrikeBonusDamageHandle.GetValue(player).ToString("0"));

        if (player.TryGetSpecificBehavior(out StatusBehavior statusBehavior) && player.TryGetSpecificBehavior(out PlayerMeleeFightComponent playerMeleeFight))
        {
            for (int i = 0; i < statusBehavior.AllEffects.Count; i++)
            {
                // Matches on the GUID of the status data rather than on type, so only the status
                // configured in pierceStatusData counts.
                if (statusBehavior.AllEffects[i].MyStatuData.GetGuid() == pierceStatusData.GetGuid())
                {
                    UpdateStatusChance(statusBehavior.AllEffects[i], playerMeleeFight);
                    return;
                }
            }
        }

        for (int i = 0; i < chanceValuesText.Length; i++)
        {
            chanceValuesText[i].SetText("0%");
            chanceCanvasGroup[i].alpha = disableAlpha;
        }
    }

    private void UpdateBackStab()
    {
        MagicCustomController player = PlayerSpawner.GetFirstPlayer().controller;

        // Same flow as UpdatePierce, using the backstab amount handle and the GUID of
        // backstabStatusData.
        damageValueText.SetText("+" + backstabDamageData.backStabAmountHandle.GetValue(player).ToString("0"));

        if (player.TryGetSpecificBehavior(out StatusBehavior statusBehavior) && player.TryGetSpecificBehavior(out PlayerMeleeFightComponent playerMeleeFight))
        {
            for (int i = 0; i < statusBehavior.AllEffects.Count; i++)
            {
                if (statusBehavior.AllEffects[i].MyStatuData.GetGuid() == backstabStatusData.GetGuid())
                {
                    UpdateStatusChance(statusBehavior.AllEffects[i], playerMeleeFight);
                    return;
                }
            }
        }

        for (int i = 0; i < chanceValuesText.Length; i++)
        {
            chanceValuesText[i].SetText("0%");
            chanceCanvasGroup[i].alpha = disableAlpha;
        }
    }

    /// <summary>
    /// The three weapon slots are handled alike. An empty slot, or one whose category is
    /// "ManaAttack", shows "0%" dimmed. Otherwise the status's chance for that weapon is multiplied
    /// by 100 and rounded, so 0.25 becomes "25%". A computed chance of exactly 0 is also dimmed.
    /// </summary>
    private void UpdateStatusChance(GenericStatusBehavior specificStatusBvh, PlayerMeleeFightComponent playerMeleeFight)
    {
        if (playerMeleeFight.CurrentNormalWeaponFlag != null && playerMeleeFight.CurrentNormalWeaponFlag.GetCategory != "ManaAttack")
        {
            float value = specificStatusBvh.GetChanceValuesForWeapon(playerMeleeFight, playerMeleeFight.CurrentNormalWeaponFlag) * 100f;
            string result = value.ToString("0") + "%";

            chanceValuesText[0].SetText(result);
            chanceCanvasGroup[0].alpha = (value == 0f) ? disableAlpha : 1;
        }
        else
        {
            chanceValuesText[0].SetText("0%");
            chanceCanvasGroup[0].alpha = disableAlpha;
        }

        if (playerMeleeFight.CurrentAdditional1WeaponFlag != null && playerMeleeFight.CurrentAdditional1WeaponFlag.GetCategory != "ManaAttack")
        {
            float value = specificStatusBvh.GetChanceValuesForWeapon(playerMeleeFight, playerMeleeFight.CurrentAdditional1WeaponFlag) * 100f;
            string result = value.ToString("0") + "%";

            chanceValuesText[1].SetText(result);
            chanceCanvasGroup[1].alpha = (value == 0f) ? disableAlpha : 1;
        }
        else
        {
            chanceValuesText[1].SetText("0%");
            chanceCanvasGroup[1].alpha = disableAlpha;
        }

        if (playerMeleeFight.CurrentAdditional2WeaponFlag != null && playerMeleeFight.CurrentAdditional2WeaponFlag.GetCategory != "ManaAttack")
        {
            float value = specificStatusBvh.GetChanceValuesForWeapon(playerMeleeFight, playerMeleeFight.CurrentAdditional2WeaponFlag) * 100f;
            string result = value.ToString("0") + "%";

            chanceValuesText[2].SetText(result);
            chanceCanvasGroup[2].alpha = (value == 0f) ? disableAlpha : 1;
        }
        else
        {
            chanceValuesText[2].SetText("0%");
            chanceCanvasGroup[2].alpha = disableAlpha;
        }
    }
}
