/*
 * Holds tuning settings for an anima system and turns them into per-controller values. The handle
 * fields are resolved through GetValue with a controller, so each getter can return a value
 * specific to that controller. Healing amounts are either flat or, when the percentage flag
 * resolves true and the controller has a ClassicHealthManager, a percentage of that manager's
 * current max life. Each virtual On...Actions method runs one GameAction array against the
 * AnimaManager passed in, and subclasses can override them. The hold times and the charge cost are
 * plain values stored here and never read by this class.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;

public class AnimaManagerData : GameData
{
    #region external_settings

    public float timeToHoldToSuperAttack;
    public float timeToHoldToRareAnima = 0.25f;

    public float timeToHoldToConvertSouls;

    public HandleFloat healingAmountHandle = new HandleFloat(0, "AnimaHealingAmount", typeof(AnimaManagerData));

    public HandleFloat permanentDamageHealingHandle =
        new HandleFloat(0, "PermanentDamageAnimaHealingAmount", typeof(AnimaManagerData));

    public HandleBool isPercentageHealing = new HandleBool(false, "IsPercentHealingAnima", typeof(AnimaManagerData));
    public HandleFloat animaHealCooldown = new HandleFloat(0, "AnimaHealCooldown", typeof(AnimaManagerData));
    public HandleInt maximumAnimaChargeHandle = new HandleInt(0, "MaximumAnimaCharge", typeof(AnimaManagerData));
    public int animaAttackChargeToBeConsummed = 2;
    
    public MagicAsset animaParticle;

    public GameAction[] allActionsOnAnimaSpawn;
    public GameAction[] allActionsOnRareAnimaSpawn;

    public GameAction[] allActionsOnIncreaseAnima;
    public GameAction[] allActionsOnIncreaseRareAnima;
    public GameAction[] allActionsOnHealing;
    public GameAction[] allActionsOnHealingWithRareAnima;

    public GameAction[] allActionsOnSuperAttack;
    public GameAction[] allActionsOnSuperAttackChargePassed;

    public GameAction[] allActionsOnConvertSoul;
    public GameAction[] allActionsOnConvertSoulChargedPassed;

    #endregion

    #region internal_methods

    public int GetMaxAnimaCharge(MagicCustomController controller)
    {
        return maximumAnimaChargeHandle.GetValue(controller);
    }

    /// <summary>
    /// In percentage mode the handle value is read as a percent of CurrentMaxLife: a handle of 20
    /// with a max life of 150 gives 150 * (20 / 100) = 30. Without a health manager the raw 20 is
    /// returned even in percentage mode.
    /// </summary>
    public float GetHealingAmount(MagicCustomController controller)
    {
        float healingNumberValue = healingAmountHandle.GetValue(controller);
        if (isPercentageHealing.GetValue(controller))
        {
            // The bool result of TryGetSpecificBehavior is ignored; the null check below decides
            // whether the percentage applies.
            controller.TryGetSpecificBehavior(out ClassicHealthManager healthManager);
            if (healthManager != null)
            {
                healingNumberValue = healthManager.CurrentMaxLife * (healingNumberValue / 100f);
            }
        }

        return healingNumberValue;
    }
    
    /// <summary>
    /// Follows the same rule as GetHealingAmount but reads permanentDamageHealingHandle, so both
    /// amounts share the one isPercentageHealing flag.
    /// </summary>
    public float GetPermanentDamageHealingAmount(MagicCustomController controller)
    {
        float healingNumberValue = permanentDamageHealingHandle.GetValue(controller);
        if (isPercentageHealing.GetValue(controller))
        {
            controller.TryGetSpecificBehavior(out ClassicHealthManager healthManager);
            if (healthManager != null)
            {
                healingNumberValue = healthManager.CurrentMaxLife * (healingNumberValue / 100f);
            }
        }

        return healingNumberValue;
    }

    public float GetHealingCooldown(MagicCustomController controller)
    {
        return animaHealCooldown.GetValue(controller);
    }

    /// <summary>
    /// A null array is skipped, so any of these action lists may be left unset.
    /// </summary>
    public virtual void OnIncreaseAnimaActions(AnimaManager animaManager)
    {
        if (allActionsOnIncreaseAnima != null)
            allActionsOnIncreaseAnima.Execute(animaManager);
    }

    public virtual void OnIncreaseRareAnimaActions(AnimaManager animaManager)
    {
        if (allActionsOnIncreaseRareAnima != null)
            allActionsOnIncreaseRareAnima.Execute(animaManager);
    }

    public virtual void OnHealActions(AnimaManager animaManager)
    {
        if (allActionsOnHealing != null)
            allActionsOnHealing.Execute(animaManager);
    }

    public virtual void OnHealWithRareAnimaActions(AnimaManager animaManager)
    {
        if (allActionsOnHealingWithRareAnima != null)
            allActionsOnHealingWithRareAnima.Execute(animaManager);
    }

    public virtual void OnSuperAttackActionActions(AnimaManager animaManager)
    {
        if (allActionsOnSuperAttack != null)
            allActionsOnSuperAttack.Execute(animaManager);
    }

    public virtual void OnSuperAttackChargePassedActions(AnimaManager animaManager)
    {
        if (allActionsOnSuperAttackChargePassed != null)
            allActionsOnSuperAttackChargePassed.Execute(animaManager);
    }

    public virtual void OnConvertSoulActions(AnimaManager animaManager)
    {
        if (allActionsOnConvertSoul != null)
            allActionsOnConvertSoul.Execute(animaManager);
    }

    /// <summary>
    /// Runs the actions for a soul conversion whose charge time has passed, separately from the
    /// plain conversion actions.
    /// </summary>
    public virtual void OnConvertSoulChargedPassedAction(AnimaManager animaManager)
    {
        if (allActionsOnConvertSoulChargedPassed != null)
            allActionsOnConvertSoulChargedPassed.Execute(animaManager);
    }

    #endregion
}
