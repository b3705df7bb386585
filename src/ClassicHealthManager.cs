using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A controller's life. Permanent damage is a factor of the maximum life (1 is none, 0.5 halves
/// it); temporary health comes on top and is lost first. At zero life the death manager runs.
/// </summary>
public class ClassicHealthManager : MagicBehavior, IOnAwake, IOnEnable, IOnDisable
{
    [Serializable]
    public class Couple : FlagDataCouple<GenericHealthManagerData>
    {
    }

    [Serializable]
    public class CustomFlagToData : FlagToDataList<GenericHealthManagerData, Couple>
    {
    }

    public CustomFlagToData allData = new CustomFlagToData();
    public DeathManager deathManager;

    public Action OnReceiveDamage;
    /// <summary>
    /// Raised when the life falls low or rises again; a new listener is told the status at once,
    /// so a bar that a former player left in the low state follows the new one.
    /// </summary>
    public event Action<bool> OnLowLifeStatusChange
    {
        add
        {
            onLowLifeStatusChange += value;
            value?.Invoke(isLowLife);
        }
        remove
        {
            onLowLifeStatusChange -= value;
        }
    }

    public bool CanLooseLife { get; set; } = true;
    /// <summary>
    /// When set, reaching zero life refills it instead of dying.
    /// </summary>
    public bool RefillLifeWhenDead { get; set; }
    public float CurrentLife { get; protected set; }
    public float CurrentPermanentDamage { get; set; } = 1f;
    public TemporaryHealthInstance TemporaryHealth { get; set; }
    public ProgressBarUI LifeBar { get; set; }
    public bool IsDead { get; protected set; }

    private bool isLowLife;
    private Action<bool> onLowLifeStatusChange;

    public float CurrentMaxLifeNoTemporary => MaxLifeHandleValue * Mathf.Clamp01(CurrentPermanentDamage);
    public float CurrentMaxLife => CurrentMaxLifeNoTemporary + (TemporaryHealth != null ? TemporaryHealth.amount : 0f);
    public float LifeRatio => CurrentMaxLife > 0 ? CurrentLife / CurrentMaxLife : 0f;

    private float MaxLifeHandleValue => allData.CurrentData != null ? allData.CurrentData.maxLifeHandle.GetValue(controller) : 0f;

    public void OnAwake()
    {
        InitLife();
    }

    /// <summary>
    /// A change of the maximum life (a contract, a curse) shows on the bar at once.
    /// </summary>
    public void OnEnableBehavior()
    {
        if (allData.CurrentData != null)
            allData.CurrentData.maxLifeHandle.OnValueChanged += OnMaxLifeChange;
    }

    public void OnDisableBehavior()
    {
        if (allData.CurrentData != null)
            allData.CurrentData.maxLifeHandle.OnValueChanged -= OnMaxLifeChange;
    }

    private void OnMaxLifeChange(float oldValue)
    {
        RefreshLifeBar();
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (deathManager == null && controller != null)
            deathManager = controller.GetComponentInChildren<DeathManager>();
    }

    /// <summary>
    /// Full life, alive again.
    /// </summary>
    public void InitLife()
    {
        IsDead = false;
        CurrentLife = CurrentMaxLife;
        RefreshLifeBar();
    }

    /// <summary>
    /// Heals amount (a negative one lowers the life, to 1 at least), or to full without one; a
    /// dead manager is not healed.
    /// </summary>
    public void AddHealth(float amount = -1f, bool showFeedback = true, MagicCustomController healer = null)
    {
        if (IsDead)
            return;
        if (amount == -1f)
            CurrentLife = CurrentMaxLife;
        else
            CurrentLife = Mathf.Clamp(CurrentLife + amount, Mathf.Min(1f, CurrentLife), CurrentMaxLife);
        RefreshLifeBar();
    }

    /// <summary>
    /// Takes damage off the life, after defense unless isStickDamage; a negative damage heals.
    /// Returns the life lost.
    /// </summary>
    public float ApplyDamage(float damage, bool isStickDamage = false, Component source = null)
    {
        if (IsDead)
            return 0f;
        if (damage < 0)
        {
            AddHealth(-damage, false);
            return 0f;
        }
        if (!CanLooseLife)
            return 0f;
        if (!isStickDamage && allData.CurrentData != null)
            damage = Mathf.Max(0f, damage - allData.CurrentData.defenseHandle.GetValue(controller));
        float lost = Mathf.Min(damage, CurrentLife);
        if (TemporaryHealth != null && TemporaryHealth.amount > 0)
        {
            float absorbed = Mathf.Min(TemporaryHealth.amount, damage);
            TemporaryHealth.amount -= absorbed;
        }
        CurrentLife = Mathf.Clamp(CurrentLife - damage, 0f, CurrentMaxLife);
        RefreshLifeBar();
        OnReceiveDamage?.Invoke();
        if (CurrentLife <= 0)
        {
            if (RefillLifeWhenDead)
                InitLife();
            else
                Die();
        }
        return lost;
    }

    private void Die()
    {
        IsDead = true;
        if (deathManager)
            deathManager.Die();
    }

    /// <summary>
    /// Lowers the maximum life by percentage percent of its full value.
    /// </summary>
    public void AddPermanentDamage(float percentage)
    {
        CurrentPermanentDamage = Mathf.Clamp01(CurrentPermanentDamage - percentage / 100f);
        UpdatePermanentDamage();
    }

    /// <summary>
    /// Lowers the maximum life by amount life points.
    /// </summary>
    public void ApplyPermanentDamage(float amount)
    {
        float full = MaxLifeHandleValue;
        if (full <= 0)
            return;
        CurrentPermanentDamage = Mathf.Clamp01(CurrentPermanentDamage - amount / full);
        UpdatePermanentDamage();
    }

    /// <summary>
    /// Gives back up to amount life points of the maximum life lost.
    /// </summary>
    public void HealPermanentDamage(float amount)
    {
        float full = MaxLifeHandleValue;
        if (full <= 0)
            return;
        CurrentPermanentDamage = Mathf.Clamp01(CurrentPermanentDamage + amount / full);
        UpdatePermanentDamage();
    }

    /// <summary>
    /// Brings the life within the maximum that the permanent damage leaves.
    /// </summary>
    public void UpdatePermanentDamage()
    {
        CurrentLife = Mathf.Min(CurrentLife, CurrentMaxLife);
        RefreshLifeBar();
    }

    public void RefreshLifeBar(bool force = false, bool instant = false)
    {
        if (LifeBar != null)
        {
            LifeBar.UpdateValues(CurrentLife, CurrentMaxLife);
            LifeBar.ApplyNewProgressRatio(LifeRatio, force, instant);
        }
        bool low = !IsDead && allData.CurrentData != null && LifeRatio <= allData.CurrentData.lowLifeRatio;
        if (low != isLowLife)
        {
            isLowLife = low;
            onLowLifeStatusChange?.Invoke(low);
        }
    }
}
