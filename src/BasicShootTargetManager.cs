using System.Collections.Generic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// Plays an attack's ProjectileAttackData: it aims, then spawns the pooled projectiles of each
/// volley when its time comes, turned along their direction and dealing the attack's damage.
/// </summary>
public class BasicShootTargetManager : GenericAttackBehavior
{
    /// <summary>
    /// The part that turns to aim (the IK target); without it nothing turns.
    /// </summary>
    public Transform weaponPivot;
    /// <summary>
    /// Degrees above or below the horizontal that a shot may aim.
    /// </summary>
    public float maxAimAngle = 90f;

    protected FightComponent fight;

    private readonly Dictionary<AttackSubBehaviorData, int> shotsDone = new Dictionary<AttackSubBehaviorData, int>();
    private Attack currentAtk;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (fight == null && controller != null)
            fight = controller.GetComponentInChildren<FightComponent>();
    }

    public override void OnAtkStart(AttackSubBehaviorData data, Attack atk)
    {
        base.OnAtkStart(data, atk);
        currentAtk = atk;
        shotsDone[data] = 0;
    }

    public override void OnAtkUpdate(float currentTime, float atkDuration, AttackSubBehaviorData data)
    {
        base.OnAtkUpdate(currentTime, atkDuration, data);
        if (!(data is ProjectileAttackData projData))
            return;
        Vector2 dir = GetNextDirection(projData);
        if (ShouldUpdateIK() && weaponPivot)
            weaponPivot.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        shotsDone.TryGetValue(data, out int done);
        while (done < projData.nbShots && currentTime >= projData.startTime + done * projData.timeBetweenShots)
        {
            Shoot(projData, dir);
            done++;
        }
        shotsDone[data] = done;
    }

    public override void OnAtkExit(AttackSubBehaviorData data, Flag weapon)
    {
        base.OnAtkExit(data, weapon);
        shotsDone.Remove(data);
    }

    /// <summary>
    /// Spawns one volley of data's projectiles around dir.
    /// </summary>
    public void Shoot(ProjectileAttackData data, Vector2 dir)
    {
        if (data.projectile == null || dir == Vector2.zero)
            return;
        Vector2 offset = GetShootOffset();
        offset.x *= dir.x < 0 ? -1f : 1f;
        Vector3 origin = (weaponPivot ? weaponPivot.position : controller.transform.position) + (Vector3)offset;
        float baseAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        int count = Mathf.Max(1, data.nbProjectilesPerShot);
        for (int i = 0; i < count; i++)
        {
            float angle = baseAngle + (count > 1 ? data.spreadAngle * (i / (float)(count - 1) - 0.5f) : 0f);
            GameObject instance = PoolManager.InstantiateAtPos(data.projectile, origin, Quaternion.Euler(0f, 0f, angle)).Item1;
            if (instance == null)
            {
                MagicDebug.DebugLogError("BasicShootTargetManager : can't spawn projectile " + data.projectile.AssetName, data);
                return;
            }
            MagicCustomController projController = instance.GetComponentInChildren<MagicCustomController>(true);
            if (projController)
                projController.Spawner = controller;
            FightCollider fightCol = instance.GetComponentInChildren<FightCollider>(true);
            if (fightCol && fight)
            {
                fightCol.CurrentFightComponent = fight;
                fightCol.WeaponUsedFlag = fight.LastUsedWeapon;
                fightCol.CurrentDamage = fight.GetCurrentDamage(currentAtk);
                fightCol.ResetToCheckCD();
            }
        }
    }

    /// <summary>
    /// Keeps dir within maxAimAngle of the horizontal, on the side it points to.
    /// </summary>
    public virtual Vector2 ApplyAngleRestrictions(Vector2 dir)
    {
        if (dir == Vector2.zero)
            return dir;
        float side = dir.x < 0 ? -1f : 1f;
        float angle = Mathf.Clamp(Mathf.Atan2(dir.y, Mathf.Abs(dir.x)) * Mathf.Rad2Deg, -maxAimAngle, maxAimAngle) * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(angle) * side, Mathf.Sin(angle));
    }

    public virtual Vector2 GetNextDirection(ProjectileAttackData data)
    {
        return ApplyAngleRestrictions(GetWeaponDirection());
    }

    /// <summary>
    /// Where shots leave from, from the weapon (the controller without one), facing right.
    /// </summary>
    public virtual Vector2 GetShootOffset()
    {
        return Vector2.zero;
    }

    public virtual Vector2 GetWeaponDirection()
    {
        Transform aim = weaponPivot ? weaponPivot : controller.transform;
        Vector2 right = aim.right;
        if (aim.lossyScale.x < 0)
            right = -right;
        return right.normalized;
    }

    public virtual bool ShouldUpdateIK()
    {
        return weaponPivot != null;
    }
}
