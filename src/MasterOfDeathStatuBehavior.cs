using UnityEngine;

public class MasterOfDeathStatuBehavior : GenericStatusBehavior
{
    public new MasterOfDeathStatuData MyStatuData
    {
        get { return base.MyStatuData as MasterOfDeathStatuData; }
        protected set { base.MyStatuData = value; }
    }

    // Private references & variables
    private ClassicHealthManager healthManager;
    private bool isOnCd;
    private float cd;

    public MasterOfDeathStatuBehavior(GenericStatusData data, MagicCustomController controller, 
                                       StatusBehavior manager, float specificStartTime = 0.0f) : 
                                       base(data, controller, manager, specificStartTime)
    {
        manager.controller.TryGetSpecificBehavior(out healthManager);
    }

    /// <summary>
    /// A real hit applies the effect: it clamps the damage, then uses a charge or starts the
    /// cooldown.
    /// </summary>
    public override void OnStatuReceiveHit( FightComponent fightComp, DamageReceiver receiver, 
                                           ContactPoint2D contact, ref float finalDamage)
    {
        ExecuteEffect(fightComp, receiver, contact, ref finalDamage);
    }

    public override void OnStatuSimulateReceiveHit(FightComponent fightComp, DamageReceiver receiver, 
                                                  ContactPoint2D contact, ref float finalDamage)
    {
        // A simulated hit only clamps the damage, so it never spends a charge or starts the
        // cooldown.
        ExecuteEffect(fightComp, receiver, contact, ref finalDamage, false);
    }

    private void ExecuteEffect(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, 
                               ref float finalDamage, bool execute = true)
    {
        // We're still on cooldown : stop.
        if (MyStatuData.type == MasterOfDeathStatuData.MasterOfDeathType.WithCD && isOnCd)
            return;

        // Setup damage calculation
        float damage = finalDamage;
        // Defense is subtracted here only to decide whether the hit is lethal. It is added back
        // into finalDamage so that the later reduction by defense leaves exactly 1 life. For
        // example, 10 life and 3 defense give finalDamage 12, so 12 - 3 = 9 and 1 life remains.
        float healthDefense = healthManager.allData.CurrentData.defenseHandle.GetValue(healthManager.controller);

        // if player has a defense decrease it before calculating dmg
        if (healthDefense > 0)
            damage -= healthDefense;

        // Check if we're taking lethal damages.
        if (NeedToUseMasterOfDeath(damage))
        {
            // Make the player of 1 hp
            finalDamage = healthManager.CurrentLife + healthDefense - 1f;   

            //Begin callback to other statu data (if any)
            if (execute)
                UseEffect();
        }
    }

    private void UseEffect()
    {
        // Remove permanent damage if needed
        if (MyStatuData.resetPermanentDamage)
        {
            // A value of 1.0 is written as the permanent damage factor and then pushed to the
            // health manager.
            healthManager.CurrentPermanentDamage = 1.0f;
            healthManager.UpdatePermanentDamage();
        }

        // Execute effect depending on the type of statu
        switch (MyStatuData.type)
        {
            // OnlyOnce removes this status after its first use. Always keeps it with no limit.
            case MasterOfDeathStatuData.MasterOfDeathType.OnlyOnce:
                Manager.Unregister(this);
                return;
            case MasterOfDeathStatuData.MasterOfDeathType.WithCD:
                // Begin timeout
                cd = 0;
                isOnCd = true;
                break;
        }
    }

    /// <summary>
    /// Lethal means the damage after defense is at least the current life.
    /// </summary>
    private bool NeedToUseMasterOfDeath(float damage)
    {
        // We're not taking lethal damage : Return false
        if (healthManager.CurrentLife > damage)
            return false;

        // Player is already at 1 hp : Return false
        if (Mathf.Round(healthManager.CurrentLife) == 1.0f)
            return false;

        // Needed checks check out, we can use MoD.
        return true;
    }

    public override void OnStatuUpdate()
    {
        base.OnStatuUpdate();

        // Execute cd
        if(MyStatuData.type == MasterOfDeathStatuData.MasterOfDeathType.WithCD && isOnCd)
        {
            cd += Time.deltaTime;

            if (cd >= MyStatuData.cd)
                isOnCd = false;
        }
    }
}
