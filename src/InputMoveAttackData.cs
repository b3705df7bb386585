/*
 * Per-attack movement settings for InputMoveAttackBehavior under ID 1. They set whether the player
 * can move and either a constant speed or a curve sampled over normalized attack time. The default
 * curve is flat at 1.
 */
using UnityEngine;
using Magic.MagicAttack;

public class InputMoveAttackData : AttackSubBehaviorData
{
	public enum SpeedType { Constant, Dynamic }
	
	public SpeedType speedChange = SpeedType.Constant;

	[Space]
	public bool canMoveDuringAttack = true;
	public float moveSpeedDuringAttack = 100f;
	public AnimationCurve moveSpeedDuringAttackCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0,1), new Keyframe(1,1)});

	public override int uniqueID => 1;

	public override System.Type neededBehavior => typeof(InputMoveAttackBehavior);
}
