/// <summary>
/// Cooldown-hold behavior that routes cooldowns through a PlayerMeleeFightComponent found in the
/// controller's children. On attack start it sets that attack's cooldown from cooldownHandle
/// without calling the base. On exit, after the base, it either marks each attack in atkList as
/// temporarily disabled or sets the cooldown on the attack tied to the flag. With no player
/// component, it sets fightComponent.CoodownBeforeNextAttack instead.
/// </summary>
public class DACooldownHoldAttackBehavior : CooldownHoldAttackBehavior
{
	public PlayerMeleeFightComponent playerSfightComp;

	protected override void LinkAllDependencies()
	{
		base.LinkAllDependencies();
	 
		if(playerSfightComp == null) { playerSfightComp = controller.transform.GetComponentInChildren<PlayerMeleeFightComponent>(); }
	}
	
	public override void OnAtkStart(AttackSubBehaviorData data, Attack atk)
	{
		DACooldownHoldAttackData dat = data as DACooldownHoldAttackData;
		if (playerSfightComp)
		{
			PlayerMeleeFightComponent.AtkAndFlag currAtk = playerSfightComp.GetAtkGFromAtk(atk);
			if (currAtk != null)
			{
				currAtk.data.cooldown = dat.cooldownHandle.GetValue(controller);
			}
		}
	}

	public override void OnAtkExit(AttackSubBehaviorData data, Flag f)
	{
		base.OnAtkExit(data, f);
		DACooldownHoldAttackData dat = data as DACooldownHoldAttackData;
		float cooldownValue = dat.cooldownHandle.GetValue(controller);
		if (playerSfightComp)
		{
			if (dat.onSpecificAttack)
			{
				for(int i = 0; i < dat.atkList.Length; i++)
				{
					playerSfightComp.AddTemporaryDisabledAttack(dat.atkList[i], dat, f);
				}
			}
			else
			{
				playerSfightComp.GetAtkFromFlag(f).data.cooldown = cooldownValue;
			}
		}
		else
		{
			fightComponent.CoodownBeforeNextAttack = cooldownValue;
		}
	}
}
