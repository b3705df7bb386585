/*
 * Each update reads the first player's rigidbody velocity. Once it stays within the speed limit
 * for timeBeforeImmobile seconds, onImmobile runs a single time. onMove runs on the first update
 * after that speed is exceeded.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class LaunchActionWhenImmobileStatusBehaviour : Statu_GameActionOverTimeBehavior
{
	GroundControllerMovementClassic playerMvt;

	public new LaunchActionWhenImmobileStatusData MyStatuData
	{
		get { return base.MyStatuData as LaunchActionWhenImmobileStatusData; }
		set { base.MyStatuData = value; }
	}

	float currentTimer = 0;
	bool immobile = false;

	public LaunchActionWhenImmobileStatusBehaviour(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0.0f) : base(data, controller, manager, specificStartTime)
	{
		// Velocity comes from the first spawned player, not from the controller that owns the
		// status.
		PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out playerMvt);
	}

	public override void OnStatuUpdate()
	{
		base.OnStatuUpdate();

		// IsMoving returns true when both velocity axes are within movingSpeedvalue, so this
		// branch counts time spent slow.
		if (IsMoving())
		{
			currentTimer += Time.deltaTime;
			
			if(currentTimer >= MyStatuData.timeBeforeImmobile && !immobile)
			{
				MyStatuData.onImmobile.Execute(Manager);
				// The immobile flag limits onImmobile to one run per slow period until movement
				// clears it.
				immobile = true;
				currentTimer = 0;
			}
		}
		else
		{
			if (immobile)
			{
				immobile = false;
				MyStatuData.onMove.Execute(Manager);
			}
			
			currentTimer = 0;
		}
	}

	private bool IsMoving()
    {
		return (Mathf.Abs(playerMvt.rigidB2D.velocity.x) <= MyStatuData.movingSpeedvalue && Mathf.Abs(playerMvt.rigidB2D.velocity.y) <= MyStatuData.movingSpeedvalue);
    }
}
