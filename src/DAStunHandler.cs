/*
 * Tracks a stun shield that stun hits drain. When it reaches zero, the stun is applied and the
 * break flag is raised. The shield's cap is the StunShieldHandle value plus TimeInStunState times
 * bonusShieldAmountPerStunState, so each finished stun raises it. Regeneration runs in fixed
 * update. After a hit it waits until the hit timer reaches timeBeforeNaturalRegen. After a stun it
 * refills at the break rate until the cap is reached, then goes back to the natural rate. An
 * attack can add a temporary bonus and later drop the shield back to its earlier level.
 */
using System;
using UnityEngine;

public class DAStunHandler : StunHandler, IOnFixedUpdate
{
	private bool justGotHit = false;
	private float naturalRegentimer;
	private float stunShieldAmount;
	private bool wasBreak = false;
	private bool isBreak = false;
	private int TimeInStunState = 0;
	private float baseShieldAmountWhenGettingBonus;

	[Serializable]
	public class Couple : FlagDataCouple<StunHandlerData> { }

	[Serializable]
	public class CustomFlagToData : FlagToDataList<StunHandlerData, Couple> { }

	public CustomFlagToData allData = new CustomFlagToData();

	void OnEnable() {
		if (allData.CurrentData == null) {
			allData.CurrentData = allData.DefaultData;
		}
		if (!data) {
			data = allData.CurrentData;
		}
		// This runs before the count is reset, so it includes the bonus for stuns counted so far.
		// With base 10, bonus 2 and three stuns, it gives 16.
		stunShieldAmount = data.StunShieldHandle.GetValue(controller) + (TimeInStunState * data.bonusShieldAmountPerStunState);
		TimeInStunState = 0;
	}
	
	public override void GetStunHit(AddStunBehavior stunbehavior)
	{
		if (healthManager.CurrentLife > 0 && stunbehavior.stunDamage > 0)
		{
			justGotHit = true;
			naturalRegentimer = 0;
			
			// The shield is clamped at 0, so while it stays empty every further hit with positive
			// damage calls ApplyEffectiveStun again. For example, shield 3 hit for 5 goes to -2,
			// is clamped to 0, and triggers the stun.
			stunShieldAmount -= stunbehavior.stunDamage;
			
			if (stunShieldAmount < 0)
			{
				stunShieldAmount = 0;
			}
			
			if (stunShieldAmount <= 0)
			{
				ApplyEffectiveStun();
				isBreak = true;
			}
		}
	}
	
	public override void GetStunHitOnProjectile(StunOnProjectile stunbehavior)
	{
		if (healthManager.CurrentLife > 0 && stunbehavior.stunAmount > 0)
		{
			justGotHit = true;
			naturalRegentimer = 0;
			
			stunShieldAmount -= stunbehavior.stunAmount;
			
			if (stunShieldAmount < 0)
			{
				stunShieldAmount = 0;
			}
			
			if (stunShieldAmount <= 0)
			{
				ApplyEffectiveStun();
				isBreak = true;
			}
		}
	}
	
	public override void GetParalisys(AddParalisysBehavior paralisysData, FightCollider fc)
	{
		if (healthManager.CurrentLife > 0 && fc.addParalisysData != null)
		{
			ApplyParalisys();
			if (paralisysData.lastHitData.isAnimationFrozen)
			{
				anim.Animator.speed = 0f;
			}
		}
	}
	
	public void ApplyParalisys()
	{
		// The guard keeps an already active Stun state from being entered again.
		if (!Statemachine.IsStateActive ("Stun"))
		{
			Statemachine.TransitionTo("Stun", null, false);
		}
	}
	
	public override void StunEnded()
	{
		// wasBreak switches regeneration to breakedRegenAmount, and the higher count raises the
		// cap for the regeneration checks below.
		wasBreak = true;
		isBreak = false;
		TimeInStunState++;
	}
	
	public override void IncreaseBonusShieldFromAttack(float amount)
	{
		// A later decrease falls back to this saved value only if the shield is still above it.
		// Shield 10 plus bonus 5 gives 15; a hit of 3 leaves 12, and the decrease resets it to 10.
		// A hit of 8 leaves 7, which stays 7. A second increase saves the already raised value.
		baseShieldAmountWhenGettingBonus = stunShieldAmount;
		stunShieldAmount += amount;
	}

	public override void DecreaseBonusShieldFromAttack()
	{
		if(stunShieldAmount > baseShieldAmountWhenGettingBonus)
		{
			stunShieldAmount = baseShieldAmountWhenGettingBonus;
		}
	}

	public override void OnFixedUpdate()
	{
		base.OnFixedUpdate();

		if(allData.CurrentData == null)
		{
			return;
		}

		// The hit flag clears only when the shield is not broken and the timer has reached the
		// delay. Hits reset the timer, and it advances at the end of each step.
		if (!isBreak && naturalRegentimer >= allData.CurrentData.timeBeforeNaturalRegen)
		{
			justGotHit = false;
		}


		// Regeneration runs when the shield is below the cap, or after a break even at the cap, so
		// that wasBreak can clear.
		if (!justGotHit && (stunShieldAmount < allData.CurrentData.StunShieldHandle.GetValue(controller) + TimeInStunState * allData.CurrentData.bonusShieldAmountPerStunState || wasBreak))
		{
			if (wasBreak)
			{
				stunShieldAmount += allData.CurrentData.breakedRegenAmount;
			}
			else
			{
				stunShieldAmount += allData.CurrentData.naturalRegenAmount;
			}

			// With cap 10 and a break regen of 0.5 per step, an empty shield takes 20 steps before
			// wasBreak clears.
			if(wasBreak && stunShieldAmount >= allData.CurrentData.StunShieldHandle.GetValue(controller) + TimeInStunState * allData.CurrentData.bonusShieldAmountPerStunState){
				wasBreak = false;
			}

			if (stunShieldAmount > allData.CurrentData.StunShieldHandle.GetValue(controller) + TimeInStunState * allData.CurrentData.bonusShieldAmountPerStunState)
			{
				stunShieldAmount = allData.CurrentData.StunShieldHandle.GetValue(controller) + TimeInStunState * allData.CurrentData.bonusShieldAmountPerStunState;
			}
		}
		
		naturalRegentimer += Time.fixedDeltaTime;
	}

	protected override void LinkAllDependencies() {
		base.LinkAllDependencies();

		HandleData();
	}

	private void HandleData() {
		// data falls back to DefaultData. If data is set but there is no default, data becomes
		// both the default and the current data.
		if(data == null && allData.DefaultData)
		{
			data = allData.DefaultData;
		}
		
		if (data && allData.DefaultData == null)
		{
			allData.SetDefaultData(data);
			allData.CurrentData = allData.DefaultData;
		}
	}
}
