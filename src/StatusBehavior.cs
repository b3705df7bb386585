using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The statuses of a controller. It runs them each frame, ends those whose time is over, and
/// hands them its controller's hits and the hits it takes. Before it calls a status, that status
/// becomes LastCallingStatus, which the status game actions read.
/// </summary>
public class StatusBehavior : MagicBehavior, IOnUpdate, IOnEnable, IOnDisable
{
    public List<GenericStatusBehavior> AllEffects { get; } = new List<GenericStatusBehavior>();
    public GenericStatusBehavior LastCallingStatus { get; private set; }

    private DeathManager deathManager;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (deathManager == null && controller != null)
            deathManager = controller.GetComponentInChildren<DeathManager>();
    }

    public void OnEnableBehavior()
    {
        if (deathManager)
            deathManager.OnDeath += OnOwnerDeath;
    }

    public void OnDisableBehavior()
    {
        if (deathManager)
            deathManager.OnDeath -= OnOwnerDeath;
    }

    /// <summary>
    /// Starts data's status, or gives the running one of the same data another chance and a
    /// stack. specificStartTime is how long it has already run; isSynchronizationPriority makes a
    /// status that listens to events run its actions when the player spawns.
    /// </summary>
    public GenericStatusBehavior RegisterEffect(GenericStatusData data, float specificStartTime, StatusChance chance, List<StatusChance> chances, int nbStacks, bool isSynchronizationPriority, List<int> upgradeIds = null)
    {
        if (data == null)
            return null;
        GenericStatusBehavior effect = GetEffect(data);
        if (effect != null)
        {
            LastCallingStatus = effect;
            if (chance != null)
                effect.CurrentStatusChances.Add(chance);
            effect.OnRefreshable();
            effect.AddStack(Mathf.Max(1, nbStacks), effect.Duration);
            return effect;
        }
        effect = data.CreateInstance(controller, this, specificStartTime);
        if (chance != null)
            effect.CurrentStatusChances.Add(chance);
        if (chances != null)
            effect.CurrentStatusChances.AddRange(chances);
        if (upgradeIds != null)
            effect.AddOrRemoveUpgrades(upgradeIds, true);
        if (effect is Statu_GameActionListenEventBehavior listener)
            listener.shouldExecuteActionsOnPlayerSpawn = isSynchronizationPriority;
        AllEffects.Add(effect);
        LastCallingStatus = effect;
        effect.OnStatuStart();
        if (nbStacks > 0)
            effect.AddStack(nbStacks, effect.Duration);
        return effect;
    }

    private GenericStatusBehavior GetEffect(GenericStatusData data)
    {
        return AllEffects.Find(effect => effect.MyStatuData == data);
    }

    public void Unregister(GenericStatusBehavior effect)
    {
        if (effect == null || !AllEffects.Remove(effect))
            return;
        LastCallingStatus = effect;
        effect.OnStatuEnd();
    }

    public void UnregisterAll()
    {
        foreach (GenericStatusBehavior effect in AllEffects.ToArray())
            Unregister(effect);
    }

    /// <summary>
    /// Takes chance off data's status; a status left with no chance ends.
    /// </summary>
    public void UnregisterStatusChance(GenericStatusData data, StatusChance chance)
    {
        GenericStatusBehavior effect = GetEffect(data);
        if (effect == null)
            return;
        if (chance != null)
            effect.CurrentStatusChances.Remove(chance);
        if (chance == null || effect.CurrentStatusChances.Count == 0)
            Unregister(effect);
    }

    public void RemoveStatusFromData(List<GenericStatusData> datas)
    {
        foreach (GenericStatusData data in datas)
            Unregister(GetEffect(data));
    }

    public void AddOrRemoveUpgrades(StatusUpgradeList upgradeList, bool add)
    {
        if (upgradeList == null)
            return;
        foreach (StatusUpgradeList.StatusUpgrade upgrade in upgradeList.upgrades)
            GetEffect(upgrade.status)?.AddOrRemoveUpgrades(upgrade.upgradeIds, add);
    }

    public void OnUpdate()
    {
        foreach (GenericStatusBehavior effect in AllEffects.ToArray())
        {
            if (!AllEffects.Contains(effect))
                continue;
            effect.Timer += Time.deltaTime;
            LastCallingStatus = effect;
            effect.OnStatuUpdate();
            if (effect.IsOver)
                Unregister(effect);
        }
    }

    /// <summary>
    /// The controller lands a hit: each status whose chance for the weapon rolls true acts on it.
    /// </summary>
    public void OnHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, FightCollider fightCollider)
    {
        Flag weapon = fightCollider != null ? fightCollider.WeaponUsedFlag : fightComp.LastUsedWeapon;
        foreach (GenericStatusBehavior effect in AllEffects.ToArray())
        {
            float chance = effect.GetChanceValuesForWeapon(fightComp, weapon, receiver);
            if (chance <= 0f || (chance < 1f && UnityEngine.Random.value >= chance))
                continue;
            LastCallingStatus = effect;
            effect.CurrentContext.hittedTarget = receiver;
            effect.OnStatuHit(fightComp, receiver, contact, fightCollider);
        }
    }

    /// <summary>
    /// The controller takes a hit: the statuses may change its damage.
    /// </summary>
    public void OnReceiveHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float damage)
    {
        foreach (GenericStatusBehavior effect in AllEffects.ToArray())
        {
            LastCallingStatus = effect;
            effect.OnStatuReceiveHit(fightComp, receiver, contact, ref damage);
        }
    }

    private void OnOwnerDeath(DeathManager dm)
    {
        foreach (GenericStatusBehavior effect in AllEffects.ToArray())
        {
            LastCallingStatus = effect;
            effect.OnDeathActions(this);
        }
    }
}
