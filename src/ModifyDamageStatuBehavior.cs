/*
 * Base for statuses that add damage to the player's melee hits while they have stacks. The first
 * stack starts the boost actions, and removing the last stack ends them. On each outgoing hit, the
 * subclass's NeedToModifyDamage decides whether to apply the bonus and may adjust the flat and
 * ratio changes. These are then added to the melee component's temporary or per-attack modifiers.
 */
using Magic.Helpers;
using UnityEngine;

public abstract class ModifyDamageStatuBehavior : GenericStatusBehavior
{
    public new ModifyDamageStatuData MyStatuData
    {
        get => base.MyStatuData as ModifyDamageStatuData;
        set => base.MyStatuData = value;
    }

    public ModifyDamageStatuBehavior (GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0) : base (data, controller, manager, specificStartTime)
    {
    }

    protected override void OnStackAdded (int nbStacks)
    {
        base.OnStackAdded (nbStacks);

        // Start actions run only on the change from 0 to 1 stack, so later stacks do not restart
        // them. The end actions below mirror this at 0.
        if(NbStacks == 1)
        {
            MyStatuData.updatableGameactionDuringBoost.StartAll(Manager);

            MyStatuData.toDoStartBoost?.Execute(Manager);
        }
    }

    protected override void OnStackRemoved(StatusStackInfo stack)
    {
        base.OnStackRemoved(stack);

        if(NbStacks == 0)
        {
            MyStatuData.toDoEndBoost?.Execute(Manager);

            MyStatuData.updatableGameactionDuringBoost.StopAll(Manager);
        }
    }
    public override void OnStatuHit (FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, FightCollider fightCollider = null)
    {
        // The flat bonus starts from the data's handle and the ratio starts from 0. Subclasses may
        // overwrite either one through the refs.
        var tmp = (float)MyStatuData.bonusDamageHandle.GetValue(CallerController);
        var b = 0f;
        // The subclass check runs before the stack test, so a subclass that adds a stack inside
        // NeedToModifyDamage lets that same hit count. Fight components other than player melee
        // get no bonus.
        if(NeedToModifyDamage(fightComp, receiver, contact, ref tmp, ref b) && NbStacks > 0)
        {
            if(fightComp is PlayerMeleeFightComponent playerMelee)
            {
                if (MyStatuData.useTemporaryAtkModifierInstead)
                {
                    playerMelee.TemporaryAtkAdditionalDamage += tmp;
                    playerMelee.TemporaryAtkDamageMultiplicator += b;
                }
                else
                {
                    playerMelee.TemporaryAdditionalDamage += tmp;
                    playerMelee.TemporaryDamageMultiplicator += b;
                }

                if (MyStatuData.resetEffectAfterBonusApplied)
                {
                    RemoveAllStacks();
                }

                if (MyStatuData.useStatuFeedback)
                {
                    playerMelee.TemporaryStatusApplied.Add(MyStatuData.statuFeedback);
                }
            }
        }
    }

    protected void RemoveAllStacks()
    {
        RemoveStack(NbStacks);
    }

    public abstract bool NeedToModifyDamage (FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float damageChange, ref float damageRatioChange);
}
