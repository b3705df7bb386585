/*
 * Applies InputMoveAttackData to the player's movement for the length of an attack. If movement is
 * disallowed, CanPerformNormalMovement is decremented on start and incremented on exit. Otherwise
 * a speed modifier is added: a constant value, or a dynamic modifier whose value follows the curve
 * over normalized attack time at each fixed update. Exit must receive the same data as start so
 * that each change is undone.
 */
using Magic;
using Magic.MagicAttack;
using UnityEngine;

public class InputMoveAttackBehavior : GenericAttackBehavior
{
	public UserControllable player;

	private BaseControllerMovement.SpeedModifier currentSpeedMod;

	protected override void LinkAllDependencies()
	{
		base.LinkAllDependencies();

		if (player == null)
		{
			player = controller.transform.GetComponentInChildren<UserControllable>();
		}
	}

	public override void OnAtkStart(AttackSubBehaviorData data, Attack atk)
	{
		base.OnAtkStart(data, atk);
		InputMoveAttackData atkData = data as InputMoveAttackData;
		if(!atkData.canMoveDuringAttack)
		{
			((ControllerMovement)player.movementHandler).CanPerformNormalMovement--;
		}
		else
		{
			// Exit checks the same condition, so a constant modifier is removed only if it was
			// added.
			if (atkData.speedChange ==  InputMoveAttackData.SpeedType.Constant && atkData.moveSpeedDuringAttack > -1)
			{
				player.movementHandler.AddSpeedMod(atkData.moveSpeedDuringAttack);
			}
			else if (atkData.speedChange == InputMoveAttackData.SpeedType.Dynamic)
			{
				float initialSpeed = atkData.moveSpeedDuringAttackCurve.Evaluate(0);
				// The dynamic modifier starts at moveSpeedDuringAttack until the first fixed
				// update overwrites it with a curve value.
				currentSpeedMod = player.movementHandler.AddSpeedMod(atkData.moveSpeedDuringAttack);
			}
		}
	}
	
	public override void OnAtkExit(AttackSubBehaviorData data, Flag f)
	{
		base.OnAtkExit(data, f);
		InputMoveAttackData atkData = data as InputMoveAttackData;
		if(!atkData.canMoveDuringAttack)
		{
			((ControllerMovement)player.movementHandler).CanPerformNormalMovement++;
		}
		else
		{
			if (atkData.speedChange ==  InputMoveAttackData.SpeedType.Constant && atkData.moveSpeedDuringAttack > -1)
			{
				player.movementHandler.RemoveSpeedMod(atkData.moveSpeedDuringAttack);
			}
			else if (atkData.speedChange == InputMoveAttackData.SpeedType.Dynamic)
			{
				player.movementHandler.RemoveSpeedMod(currentSpeedMod);
			}
		}
	}
	
	public override void OnAtkFixedUpdate(float atkTime, float duration, AttackSubBehaviorData data)
	{
		base.OnAtkFixedUpdate(atkTime, duration, data);
		InputMoveAttackData atkData = data as InputMoveAttackData;
		
		if (atkData.canMoveDuringAttack && atkData.speedChange == InputMoveAttackData.SpeedType.Dynamic)
		{
			// At 0.25 s into a 0.5 s attack, the curve is sampled at 0.5.
			currentSpeedMod.newVal = atkData.moveSpeedDuringAttackCurve.Evaluate(atkTime / duration);
		}
	}
}
