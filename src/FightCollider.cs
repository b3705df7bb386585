using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The attack colliders of a fight component. Each physics step, every active attack collider
/// hits the damage receivers it overlaps, once per hit cooldown each.
/// </summary>
public class FightCollider : MagicBehavior, IOnFixedUpdate
{
    [Serializable]
    public class Couple : FlagDataCouple<FightColliderData>
    {
    }

    [Serializable]
    public class CustomFlagToData : FlagToDataList<FightColliderData, Couple>
    {
    }

    public CustomFlagToData allData = new CustomFlagToData();
    public List<Collider2D> atkCols = new List<Collider2D>();
    /// <summary>
    /// Set on colliders whose hits paralyse.
    /// </summary>
    public AddParalisysBehavior addParalisysData;

    private FightComponent currentFightComponent;

    /// <summary>The fight component hitting with this collider: the one above it until another is set, found even before it wakes.</summary>
    public FightComponent CurrentFightComponent
    {
        get
        {
            if (currentFightComponent == null)
                currentFightComponent = GetComponentInParent<FightComponent>();
            return currentFightComponent;
        }
        set => currentFightComponent = value;
    }
    [field: SerializeField]
    public float CurrentDamage { get; set; }
    public Flag WeaponUsedFlag { get; set; }
    /// <summary>
    /// When enabled, the hits carry this damage type instead of the data's.
    /// </summary>
    public int OverrideDamageType { get; set; }
    public bool OverrideDamageTypeEnable { get; set; }

    public int CurrentDamageType => OverrideDamageTypeEnable ? OverrideDamageType : (allData.CurrentData != null ? allData.CurrentData.damageType : DamageReceiver.StatusType.None);

    private readonly Dictionary<DamageReceiver, float> lastHitTimes = new Dictionary<DamageReceiver, float>();

    /// <summary>
    /// Forgets the receivers already hit, so they can be hit at once again.
    /// </summary>
    public void ResetToCheckCD()
    {
        lastHitTimes.Clear();
    }

    public void OnFixedUpdate()
    {
        FightColliderData data = allData.CurrentData;
        if (CurrentFightComponent == null || data == null)
            return;
        List<DamageReceiver> touched = new List<DamageReceiver>();
        foreach (Collider2D atkCol in atkCols)
        {
            if (atkCol == null || !atkCol.isActiveAndEnabled)
                continue;
            Bounds bounds = atkCol.bounds;
            foreach (Collider2D other in Physics2D.OverlapBoxAll(bounds.center, bounds.size, 0f))
            {
                DamageReceiver receiver = other ? other.GetComponentInParent<DamageReceiver>() : null;
                if (receiver != null && !touched.Contains(receiver))
                    touched.Add(receiver);
            }
        }
        foreach (DamageReceiver receiver in touched)
            TryHit(receiver, data);
    }

    private void TryHit(DamageReceiver receiver, FightColliderData data)
    {
        if (lastHitTimes.TryGetValue(receiver, out float lastTime) && Time.time - lastTime < data.hitCooldown)
            return;
        if (!receiver.CanApplyDamage(this, data) || receiver.Blocked())
            return;
        lastHitTimes[receiver] = Time.time;
        FightComponent fight = CurrentFightComponent;
        fight.OnAttackJustBeforeHit(receiver, this);
        float damage = fight.GetDamageWithModificator(CurrentDamage, receiver);
        receiver.OnTouch(this, damage, default, fight, data);
        // A hit from a controller with stun damage wears down the stun shield of what it hits.
        if (fight.controller != null && fight.controller.TryGetSpecificBehavior(out AddStunBehavior stun)
            && receiver.controller != null && receiver.controller.TryGetSpecificBehavior(out StunHandler stunHandler))
            stunHandler.GetStunHit(stun);
        fight.OnAttackHit(receiver, this);
    }
}
