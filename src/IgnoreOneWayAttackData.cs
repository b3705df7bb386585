/*
 * Attack settings tied to IgnoreOneWayAttackBehaviour under ID 502.
 */
using UnityEngine;
using Magic.MagicAttack;

public class IgnoreOneWayAttackData : AttackSubBehaviorData
{
	public bool ignoreOnlyIfPlayerIsLower = true;

	public override int uniqueID => 502;

	public override System.Type neededBehavior => typeof(IgnoreOneWayAttackBehaviour);
}
