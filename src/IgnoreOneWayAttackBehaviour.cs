/*
 * While an attack runs, each ground touch makes the one-way collider force-ignore every touched
 * collider tagged "OneWay", so the controller drops through. The handler is subscribed on start
 * and removed on exit, and exit also clears the data, so each start needs a matching exit.
 */
using UnityEngine;
using Magic.MagicAttack;
using Magic;

public class IgnoreOneWayAttackBehaviour : GenericAttackBehavior
{
	public GroundCheck groundCheck;
	public ControllerMovement movement;
	
	private IgnoreOneWayAttackData currentData;
	
	public override void OnAtkStart(AttackSubBehaviorData data, Attack atk)
	{
		base.OnAtkStart(data, atk);
		currentData = data as IgnoreOneWayAttackData;
		
		groundCheck.OnTouchGround += OnTouchGround;
	}
	
	public override void OnAtkExit(AttackSubBehaviorData data, Flag f)
	{
		base.OnAtkExit(data, f);
		groundCheck.OnTouchGround -= OnTouchGround;
		currentData = null;
	}
	
	private void OnTouchGround()
	{
		ControllerMovement player = null;
		PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior (ref player);
		
		// With the flag set, nothing happens if no player is found or if this controller's bottom
		// is below the player's. It only passes through from at or above the player.
		if(currentData.ignoreOnlyIfPlayerIsLower && (player == null || movement.GetControllerBottom() . y < player.GetControllerBottom() . y))
			return;
		
		foreach(GroundCheck.ColliderInfo cInfo in groundCheck.GetAllColliders())
		{
			if(cInfo.col.CompareTag("OneWay"))
				groundCheck.oneWayCol.ForceIgnore(cInfo.col);
		}
	}

	protected override void LinkAllDependencies()
	{
		base.LinkAllDependencies();

		if (groundCheck == null)
		{
			groundCheck = controller.transform.root.GetComponentInChildren<GroundCheck>();
		}
		if (movement == null)
		{
			movement = controller.transform.root.GetComponentInChildren<ControllerMovement>();
		}
	}
}
