/*
 * Runs an interactable that tries to transform the player's anima, with a success chance that
 * depends on how many attempts in a row have failed. A press disables the input, rolls success
 * against a curve evaluated at the stored failure count, updates that count and drives the
 * animator. After a delay it applies the result to the player's AnimaManager and re-enables input
 * only while the player still holds anima. The AnimaManager is fetched from the first spawned
 * player both when a player comes near and on each press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimaCoolerManager : MagicBehavior, IOnEnable, IOnDisable
{
	#region Variables
	[Header("Links")]
	public CheapControllerAnimation anim;
	public InputListener inputListener;

	[Header("Data")]
	public AnimaCoolerManagerData data;

	private bool isRunning = false;
	private bool isSuccess = false;

	private AnimaManager playerAnimaManager;
	#endregion

	#region Behavior
	public void OnEnableBehavior()
	{
		if (inputListener != null)
		{
			inputListener.toRunOnPress += OnInputPressed;
			inputListener.toRunOnPlayerNear += OnPlayerNear;
		}
	}

	public void OnDisableBehavior()
	{
		if (inputListener != null)
		{
			inputListener.toRunOnPress -= OnInputPressed;
			inputListener.toRunOnPlayerNear -= OnPlayerNear;
		}
	}
	#endregion

	#region Input Callbacks
	private void OnPlayerNear(UserControllableSimple controller)
	{
		// With no spawned player, the null-conditional leaves the previously cached AnimaManager
		// in place.
		PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<AnimaManager>(out playerAnimaManager);
		CheckIfCanUseCooler();

	}

	private void OnInputPressed(UserControllableSimple controller)
	{
		if (!isRunning)
		{
			PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<AnimaManager>(out playerAnimaManager);
			inputListener.enabled = false;
			// isRunning stays true until WaitBeforeTransform ends, so presses during the animation
			// are ignored.
			this.isRunning = true;
			this.isSuccess = false;
			TransformAnima();
		}
	}
	#endregion

	private void TransformAnima()
	{
		// Success when the roll is at or below the curve value. With the default curve and zero
		// prior fails the chance is 0.25, so a roll of 0.2 succeeds and resets the count, while
		// 0.3 fails and raises it.
		float chance = Random.Range(0f, 1f);
		float chanceToSucess = data.probabilityOverFails.Evaluate(DeathApPlayerData.Instance.GetAnimaTransformFailed());

		if (chance <= chanceToSucess)
		{
			this.isSuccess = true;
			DeathApPlayerData.Instance.ResetAnimaTransformFailed();
		}
		else
		{
			this.isSuccess = false;
			DeathApPlayerData.Instance.IncreaseAnimaTransfromFailed();
		}

		anim.Animator.SetTrigger(data.transformParam);
		anim.Animator.SetBool(data.successParam, this.isSuccess);

		// The result reaches the AnimaManager only after transformDelay, so the animation plays
		// before the anima changes.
		StartCoroutine(WaitBeforeTransform());
	}


	private IEnumerator WaitBeforeTransform()
	{
		yield return new WaitForSeconds(data.transformDelay);
		this.playerAnimaManager.TransformAnima(this.isSuccess, this);
		this.isRunning = false;
		CheckIfCanUseCooler();
	}

	private void CheckIfCanUseCooler()
	{
		if (inputListener != null)
		{			
			// Used after each transform and when a player comes near, so the cooler accepts input
			// only while there is anima to transform.
			inputListener.enabled = playerAnimaManager.AnimaCount > 0;
		}
	}

	#region Dependency Management
	protected override void LinkAllDependencies()
	{
		if (anim == null)
		{
			anim = this.controller.GetComponentInChildren<CheapControllerAnimation>();
		}

		if (inputListener == null)
		{
			inputListener = this.controller.GetComponentInChildren<InputListener>();
		}
	}
	#endregion
}
