using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A status running on a StatusBehavior: it lasts its data's duration, holds stacks that each run
/// out on their own, and is told of its owner's hits and of the hits its owner takes.
/// </summary>
public class GenericStatusBehavior
{
    /// <summary>
    /// What the hit being handled is about, for the game actions the status runs.
    /// </summary>
    public class StatusContext
    {
        public DamageReceiver hittedTarget;
    }

    public GenericStatusData MyStatuData { get; protected set; }
    public MagicCustomController CallerController { get; private set; }
    public StatusBehavior Manager { get; private set; }
    /// <summary>
    /// Seconds since the status started.
    /// </summary>
    public float Timer { get; set; }
    public List<StatusChance> CurrentStatusChances { get; set; } = new List<StatusChance>();
    public List<int> activatedUpgradesId = new List<int>();
    public StatusContext CurrentContext { get; } = new StatusContext();

    private readonly List<StatusStackInfo> stacks = new List<StatusStackInfo>();

    public int NbStacks => stacks.Count;

    public float Duration => MyStatuData.durationHandle.GetValue(CallerController);
    public bool IsOver => Duration > 0 && Timer >= Duration;

    public GenericStatusBehavior(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0)
    {
        MyStatuData = data;
        CallerController = controller;
        Manager = manager;
        Timer = specificStartTime;
    }

    public virtual void OnStatuStart()
    {
    }

    /// <summary>
    /// Each frame; stacks whose time is over are removed here.
    /// </summary>
    public virtual void OnStatuUpdate()
    {
        for (int i = stacks.Count - 1; i >= 0; i--)
        {
            stacks[i].timer += Time.deltaTime;
            if (stacks[i].IsOver)
            {
                StatusStackInfo stack = stacks[i];
                stacks.RemoveAt(i);
                OnStackRemoved(stack);
            }
        }
    }

    public virtual void OnStatuEnd()
    {
    }

    /// <summary>
    /// The owner lands a hit on receiver, before its damage is computed.
    /// </summary>
    public virtual void OnStatuHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, FightCollider fightCollider = null)
    {
    }

    /// <summary>
    /// The owner takes a hit of finalDamage from fightComp; the status may change the damage.
    /// </summary>
    public virtual void OnStatuReceiveHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float finalDamage)
    {
    }

    /// <summary>
    /// As OnStatuReceiveHit, to preview the damage: only finalDamage may change.
    /// </summary>
    public virtual void OnStatuSimulateReceiveHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float finalDamage)
    {
    }

    /// <summary>
    /// The owner died.
    /// </summary>
    public virtual void OnDeathActions(StatusBehavior bhv)
    {
    }

    /// <summary>
    /// A game action run by this status changed the hit's damage: the hit shows the status's
    /// feedback.
    /// </summary>
    public virtual void GameActionChangedValues()
    {
        if (MyStatuData.useStatuFeedback && Manager.controller.TryGetSpecificBehavior(out ClassicFightComponent fight))
            fight.TemporaryStatusApplied.Add(MyStatuData.statuFeedback);
    }

    /// <summary>
    /// Starts the status's time again.
    /// </summary>
    public void OnRefreshable()
    {
        Timer = 0;
    }

    /// <summary>
    /// Adds nb stacks that last duration seconds (zero or less: until removed), already startTimer
    /// seconds old, up to the data's maximum.
    /// </summary>
    public void AddStack(int nb, float duration = 0f, float startTimer = 0f)
    {
        int max = MyStatuData.maxStackForThisStatusHandle.GetValue(CallerController);
        int added = 0;
        for (int i = 0; i < nb; i++)
        {
            if (max > 0 && stacks.Count >= max)
            {
                stacks[0].timer = startTimer;
                continue;
            }
            stacks.Add(new StatusStackInfo() { duration = duration, timer = startTimer });
            added++;
        }
        if (added > 0)
            OnStackAdded(added);
    }

    /// <summary>
    /// Removes nb stacks, the oldest first.
    /// </summary>
    public void RemoveStack(int nb)
    {
        for (int i = 0; i < nb && stacks.Count > 0; i++)
        {
            StatusStackInfo stack = stacks[0];
            stacks.RemoveAt(0);
            OnStackRemoved(stack);
        }
    }

    protected virtual void OnStackAdded(int nbStacks)
    {
    }

    protected virtual void OnStackRemoved(StatusStackInfo stack)
    {
    }

    /// <summary>
    /// The chance, from 0 to 1, that a hit of weaponFlag triggers this status; 1 without chances.
    /// </summary>
    public float GetChanceValuesForWeapon(FightComponent fight, Flag weaponFlag, DamageReceiver receiver = null)
    {
        if (CurrentStatusChances.Count == 0)
            return 1f;
        AttackSetGroup weapon = fight != null ? fight.GetAttackSetGroup(weaponFlag) : null;
        float total = 0f;
        foreach (StatusChance chance in CurrentStatusChances)
        {
            if (chance != null && chance.IsConditionValid(fight, receiver, weapon, weaponFlag))
                total += chance.chance;
        }
        return Mathf.Clamp01(total);
    }

    public void AddOrRemoveUpgrades(List<int> upgradeIds, bool add)
    {
        foreach (int id in upgradeIds)
        {
            if (add && !activatedUpgradesId.Contains(id))
                activatedUpgradesId.Add(id);
            else if (!add)
                activatedUpgradesId.Remove(id);
        }
    }
}
