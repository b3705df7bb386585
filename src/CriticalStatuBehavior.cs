/*
 * Turns a hit into a critical one by scaling the attacker's temporary damage multiplier and
 * recording this status's feedback on the attacker. The data class exposes a float handle,
 * defaulting to 2, and reports its current value as text for the first player.
 */
using Magic;
using UnityEngine;
using MDS.MagicVariable;
using UnityEngine.Events;
using Magic.Helpers;
using System.Collections.Generic;

public class CriticalStatuData : GenericStatusData
{
	public HandleFloat critMultiplicatorHandle = new HandleFloat(2,"CritMultiplicator", typeof(CriticalStatuData));
	
	
	public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
	{
		return new CriticalStatuBehavior(this, caller, manager, specificStartTime);
	}

    public override void FillValuesAsString(ref List<string> values)
    {
        // The crit value is added before the base values, so it comes first in the list. It is
        // evaluated for the first player's controller, or for null when there is no player.
        values.Add(critMultiplicatorHandle.GetValue(PlayerSpawner.GetFirstPlayer()?.controller).ToString());

        base.FillValuesAsString(ref values);
    }



}

public class CriticalStatuBehavior : GenericStatusBehavior
{
	public CriticalStatuData MyStatuData
    {
        get { return base.MyStatuData as CriticalStatuData; }
		protected set { base.MyStatuData = value; }
    }

	public CriticalStatuBehavior(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0)
		: base(data, controller, manager, specificStartTime)
	{
	}

	/// <summary>
	/// Multiplies instead of replacing, so other temporary multipliers stack with it. An existing
	/// 1.5 becomes 3 with the default value of 2. The fight component is cast to
	/// PlayerMeleeFightComponent.
	/// </summary>
	public override void OnStatuHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, FightCollider fightCollider = null)
	{
		base.OnStatuHit(fightComp, receiver, contact, fightCollider);

		(fightComp as PlayerMeleeFightComponent).TemporaryDamageMultiplicator *= MyStatuData.critMultiplicatorHandle.GetValue(fightComp.controller);

        (fightComp as PlayerMeleeFightComponent).TemporaryStatusApplied.Add(MyStatuData.statuFeedback);
	}
}
