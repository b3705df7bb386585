/*
 * Sets the melee fight component's CurrentAttackIgnoreRepulsor to true on attack start and false
 * on exit. The component is found in the controller's children if it is not assigned.
 */
using UnityEngine;

using Magic;
using Magic.MagicAttack;
using Magic.Helpers;

public class IgnoreOverlapRepulsorBehaviour : GenericAttackBehavior
{
	public PlayerMeleeFightComponent ps_FightComp;
    
	protected override void LinkAllDependencies()
	{
		base.LinkAllDependencies();

		if (ps_FightComp == null)
		{
			ps_FightComp = controller.transform.GetComponentInChildren<PlayerMeleeFightComponent>();
		}
	}
	
	public override void OnAtkStart(AttackSubBehaviorData data, Attack atk)
	{
		ps_FightComp.CurrentAttackIgnoreRepulsor = true;
	}
	
	public override void OnAtkExit(AttackSubBehaviorData data, Flag f)
	{
		ps_FightComp.CurrentAttackIgnoreRepulsor = false;
	}
}
