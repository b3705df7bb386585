/*
 * Implements a stacking barrier in which each stack cancels the damage of one incoming hit. The
 * data class holds the actions run when a stack is gained or lost, plus an updatable group that
 * runs while the barrier exists. The behaviour receives hit callbacks from the status manager.
 * Real hits zero the damage, consume a stack, run the down actions and refresh the owner's life
 * bar. Simulated hits only zero the damage. When the last stack is consumed, the group is stopped
 * and the behaviour unregisters itself at the end of the frame.
 */
using Magic;
using Magic.Helpers;
using MDS.MagicVariable;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class BarrierStatuData : GenericStatusData
{
    public List<GameAction> upActionBarrier;
    public List<GameAction> downActionBarrier;
    public UpdatableGameActionGroup gameActionWhenBarrier;

	public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new BarrierStatuBehaviour(this, caller, manager, specificStartTime);
    }
}

public class BarrierStatuBehaviour : GenericStatusBehavior
{
    private DeathApprenticeLifeBarUI lifeBarUI;

    public BarrierStatuData MyStatuData
    {
        get { return base.MyStatuData as BarrierStatuData; }
        set { base.MyStatuData = value; }
    }
    /// <summary>
    /// Finds the owner's life bar lazily and caches it. It stays null while the owner has no
    /// ClassicHealthManager or while its bar is not a DeathApprenticeLifeBarUI, and the lookup is
    /// then tried again on the next access.
    /// </summary>
    private DeathApprenticeLifeBarUI LifeBarUI
    {
        get
        {
            if (lifeBarUI == null && CallerController != null)
            {
                ClassicHealthManager classicHealthManager;
                if (CallerController.TryGetSpecificBehavior<ClassicHealthManager>(out classicHealthManager) && classicHealthManager.LifeBar != null)
                {
                    DeathApprenticeLifeBarUI lifeBarUI = classicHealthManager.LifeBar as DeathApprenticeLifeBarUI;

                    if (lifeBarUI != null)
                    {
                        this.lifeBarUI = lifeBarUI;
                    }
                }
            }

            return lifeBarUI;
        }
    }

    public BarrierStatuBehaviour(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0)
        : base(data, controller, manager, specificStartTime)
    {
        // The constructor adds the first stack, so the up-actions run and the bar shows 1
        // barrier.
        AddStack(1, Duration);

		MyStatuData.gameActionWhenBarrier?.StartAll(Manager);

        UpdateLifeBarInfo(1);
    }

    public override void OnStatuUpdate()
    {
        base.OnStatuUpdate();
    }

    /// <summary>
    /// Runs the up actions and redraws the bar with the new stack total for every stack gain,
    /// including the first one added by the constructor.
    /// </summary>
    protected override void OnStackAdded(int stackAdd)
    {
        base.OnStackAdded(stackAdd);

        MyStatuData.upActionBarrier?.Execute(Manager);

        UpdateLifeBarInfo(NbStacks);
    }

	public override void OnStatuReceiveHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float finalDamage)
	{
		ExecuteEffect(fightComp, receiver, contact, false, ref finalDamage);
	}

	/// <summary>
	/// A simulated hit goes through the same path with isSimulated set, so damage previews read 0
	/// while stacks remain, but no stack is spent.
	/// </summary>
	public override void OnStatuSimulateReceiveHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float finalDamage)
	{
		ExecuteEffect(fightComp, receiver, contact, true, ref finalDamage);
	}

	private void ExecuteEffect(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, bool isSimulated, ref float finalDamage)
    {
        // Damage is zeroed before the simulated check so that both real and simulated hits report
        // the absorbed value. With 2 stacks, two real hits are fully absorbed and the second one
        // also ends the barrier.
        if (NbStacks > 0)
        {
			finalDamage = 0f;

			if(isSimulated)
			{
				return;
			}

            MyStatuData.downActionBarrier.Execute(Manager);

            RemoveStack(1);

            UpdateLifeBarInfo(NbStacks);

            if (NbStacks == 0)
            {
				MyStatuData.gameActionWhenBarrier.StopAll(Manager);

				// Unregistering is deferred to the end of the frame instead of being done inside
				// the hit callback.
				MagicUtility.RunAtEndOfFrame(() => { Manager.Unregister(this); });
            }
        }
    }

    private void UpdateLifeBarInfo(int barrierStack)
    {

        if (LifeBarUI == null)
            return;
        LifeBarUI.UpdateBarrierUI(barrierStack);
    }
}
