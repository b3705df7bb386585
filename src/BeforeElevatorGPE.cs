/*
 * Drives an NPC that plays an appear animation on the first approach and, on interaction, opens
 * the before-elevator menu if the game is not paused. While that menu is open, contract choices
 * from BeforeElevatorManager play a confirm animation and player death is forwarded to the UI, and
 * OnMenuClose removes both subscriptions. Closing with validation plays the disappear animation,
 * starts the level transition and applies permanent upgrades. Closing without it releases the
 * camera lock and gives input back.
 */
using System;
using Magic;
using Magic.Helpers;
using Magic.UI;
using UnityEngine;

public class BeforeElevatorGPE : GameplayNPC<GameplayNPCData>
{
	public BeforeElevatorUI beforeElevatorUI;

	public LevelTransitionBehaviour levelTransitionBehaviour;

	public LockCameraActivable influenceTarget;

	public Animator animator;

	/// <summary>
	/// Set on the first OnNearNPC so the Appear trigger fires once per instance; nothing in this
	/// class resets it.
	/// </summary>
	private bool activate;

	/// <summary>
	/// Kept so that OnMenuClose unsubscribes from the same DeathManager that DisplayNPCMenu
	/// subscribed to.
	/// </summary>
	private DeathManager lastDeathManager;

	public void LaunchConfirmAnim()
	{
		animator.Play("SpecialAnim");
	}

	protected void OnContractChoosed(BeforeElevatorContractData contract)
	{
		LaunchConfirmAnim();
	}

	protected override void RetrieveMenuModule()
	{
		MenuModule = beforeElevatorUI;
	}

	protected override void OnNearNPC(GameObject obj, Collider2D col)
	{
		base.OnNearNPC(obj, col);
		if (!activate)
		{
			animator.SetTrigger("Appear");
			activate = true;
		}
	}

	protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
	{
		base.DisplayNPCMenu(userCtrl);
		PauseMenu obj = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
		// If the pause menu reports paused, the base menu logic has run but no subscription is
		// made and the UI is not shown.
		if (!obj.IsPaused)
		{
			beforeElevatorUI.BeforeElevatorGPE = this;
			SingletonNoEdit<BeforeElevatorManager>.singleton.OnContractChoosed += OnContractChoosed;
			influenceTarget.Activate();
			MenuModule.DisplayUI(state: true);
			inputListener.enabled = false;
			userCtrl.controller.TryGetSpecificBehavior<DeathManager>(out lastDeathManager);
			// Unity's object truthiness check guards the death hook in case the player controller
			// has no DeathManager.
			if (lastDeathManager)
			{
				lastDeathManager.OnDeath += beforeElevatorUI.OnPlayerDeath;
			}
			obj.DisableInput = true;
		}
	}

	protected override void OnMenuClose()
	{
		// Both flags are set before base.OnMenuClose so the base class sees whether the menu was
		// left with validation and that interaction is now off.
		HasValidateMenu = beforeElevatorUI.ExitMenuWithValidation;
		CanInteractWith = false;
		base.OnMenuClose();
		SingletonNoEdit<BeforeElevatorManager>.singleton.OnContractChoosed -= OnContractChoosed;
		if (lastDeathManager)
		{
			lastDeathManager.OnDeath -= beforeElevatorUI.OnPlayerDeath;
		}
		if (beforeElevatorUI.ExitMenuWithValidation)
		{
			animator.SetTrigger("Disappear");
			levelTransitionBehaviour?.OnInputDone(PlayerSpawner.GetFirstPlayer());
			SingletonMagic<PermanentUpgradesManager>.singleton.ApplyUpgradesCurrentLevel();
		}
		else
		{
			influenceTarget.Deactivate();
			// Input returns only if no dialog is running, and only after destroyDisableAfterTime
			// has passed.
			if (!dialogManagerBehaviour.DialogInProgress)
			{
				MagicUtility.RunAfter(delegate
				{
					inputListener.enabled = true;
				}, beforeElevatorUI.destroyDisableAfterTime);
			}
			(SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu).DisableInput = false;
		}
	}
}
