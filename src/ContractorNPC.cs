/*
 * Drives an NPC that shows a random localized sentence when the player comes near and opens the
 * contractor menu on interaction. On enable it picks one sentence key from possiblesSentences.
 * OnNearNPC translates that key into the text field and plays Appear, and OnLeaveNPC plays
 * Disappear. The pause menu's input is disabled while the menu is open, and closing the menu
 * reports whether something was bought.
 */
using System;
using System.Collections.Generic;
using Magic;
using Magic.Helpers;
using Magic.UI;
using TMPro;
using UnityEngine;

public class ContractorNPC : GameplayNPC<GameplayNPCData>
{
	[I2Term]
	public List<string> possiblesSentences = new List<string>();

	public TextMeshProUGUI TMPContractorNPCText;

	public Animator animator;

	private string randomContractorSentence;

	private PauseMenu pauseMenu;

	protected override bool ReactivateInputListenerWhenDone => true;

	/// <summary>
	/// Hides the base MenuModule with a cast, which yields null if the base module is not a
	/// ContractorUI.
	/// </summary>
	protected ContractorUI MenuModule => base.MenuModule as ContractorUI;

	/// <summary>
	/// Finds the pause menu on first use and caches it for later calls.
	/// </summary>
	public PauseMenu MyPauseMenu
	{
		get
		{
			if (pauseMenu == null)
			{
				pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
			}
			return pauseMenu;
		}
	}

	public override void OnEnableBehavior()
	{
		base.OnEnableBehavior();
		PickRandomContractorSentence();
	}

	protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
	{
		base.DisplayNPCMenu(userCtrl);
		MenuModule.DisplayUI(state: true);
		MyPauseMenu.DisableInput = true;
	}

	protected override void OnMenuClose()
	{
		// Set before base.OnMenuClose so the base class sees whether a purchase happened.
		HasValidateMenu = MenuModule.HasBuySomething;
		MyPauseMenu.DisableInput = false;
		base.OnMenuClose();
	}

	protected override void OnNearNPC(GameObject obj, Collider2D col)
	{
		base.OnNearNPC(obj, col);
		// The sentence is shown only when an on-near module exists, but Appear plays either way.
		if (OnNearModule != null)
		{
			TMPContractorNPCText.SetText(I2.Loc.LocalizationManager.GetTermTranslation(randomContractorSentence));
		}
		animator.SetTrigger("Appear");
	}

	protected override void OnLeaveNPC(GameObject obj)
	{
		base.OnLeaveNPC(obj);
		animator.SetTrigger("Disappear");
	}

	private void PickRandomContractorSentence()
	{
		// Random.Range with int arguments excludes the upper bound, so with three sentences the
		// index is 0, 1 or 2.
		randomContractorSentence = possiblesSentences[UnityEngine.Random.Range(0, possiblesSentences.Count)];
	}
}
