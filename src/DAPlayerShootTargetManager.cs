/*
 * Gives the player a fixed shooting aim and moves the camera's runtime offset from two input axes.
 * The aim is always rightward, flipped by the sprite direction after the current U-turn, with no
 * angle restriction or IK. Each update scales the axis input by the current data's multipliers and
 * eases toward it from the previous frame's offset. It then writes the result to
 * ClassicPlayerCamera and keeps it for the next frame. Nothing happens while time is paused or
 * while input is disabled in the current data.
 */
using System;
using UnityEngine;

public class DAPlayerShootTargetManager : BasicShootTargetManager, IOnUpdate
{
	public UturnHandler uturn;

	public DAInputHandler dAInputHandler;

	public Vector2 weaponPosOffset;

	private Vector2 lastDirForCam = Vector2.zero;
	private Vector2 lastCameraOffset = Vector2.zero;

	private Vector3 mousePos;
	private Vector2 mouseDir;
	private float lastTimeDirWasUpdated = 0f;

	[Serializable]
	public class Couple : FlagDataCouple<PlayerCameraOffsetInputData> { }

	[Serializable]
	public class CustomFlagToData : FlagToDataList<PlayerCameraOffsetInputData, Couple> { }

	public CustomFlagToData allData = new CustomFlagToData();

	protected override void LinkAllDependencies()
	{
		if (dAInputHandler == null)
		{
			dAInputHandler = controller.GetComponentInChildren<DAInputHandler>();
		}
	}

	public override Vector2 ApplyAngleRestrictions(Vector2 dir)
	{
		return dir;
	}

	public override Vector2 GetNextDirection(ProjectileAttackData data)
	{
		// The sprite direction scales the x axis, so a value of -1 turns (1, 0) into (-1, 0) and
		// the shot goes left.
		return (Vector2.right) * uturn.GetSpriteDirectionAfterCurrentUturn();
	}

	public override Vector2 GetShootOffset()
	{
		return weaponPosOffset;
	}

	public override Vector2 GetWeaponDirection()
	{
		return (Vector2.right);
	}
	public override bool ShouldUpdateIK()
	{
		return false;
	}

	public void OnUpdate()
	{
		if (PauseManager.IsTimePaused || ! allData.CurrentData.isInputEnable)
			return;

		if (Time.time - lastTimeDirWasUpdated > allData.CurrentData.camResetAfter) {
			lastDirForCam = Vector2.Lerp (lastDirForCam, Vector2.zero, Time.deltaTime * allData.CurrentData.camResetSpeed);
		}
		
		Vector2 newCamOffset = new Vector2 (
			dAInputHandler.GetAxisInputValue (allData.CurrentData.inputX),
			dAInputHandler.GetAxisInputValue (allData.CurrentData.inputY)
		);
		newCamOffset *= allData.CurrentData.cameraOffsetMultiplier;
		newCamOffset.x *= allData.CurrentData.cameraOffsetXOnlyMultiplier;
		newCamOffset.y *= allData.CurrentData.cameraOffsetYOnlyMultiplier;
		Debug.DrawRay (controller.transform.position + Vector3.up * 2f, newCamOffset);
		
		// The Lerp factor is deltaTime times speed. With speed 5 at 60 fps that is about 0.083, so
		// the offset closes roughly 8% of the gap each frame. Vector2.Lerp clamps a factor above
		// 1, which snaps straight to the target.
		Vector2 interpolatedCamOffset = Vector2.Lerp (lastCameraOffset, newCamOffset, Time.deltaTime * allData.CurrentData.cameraOffsetSpeedChangeMultiplier);
		
		ClassicPlayerCamera.singleton.RuntimeOffset = interpolatedCamOffset;
		// The stored value is the eased offset, not the target, so the easing builds up across
		// frames.
		lastCameraOffset = interpolatedCamOffset;
	}
}
