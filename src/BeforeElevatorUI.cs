/*
 * Drives the contract selection menu shown before the elevator. Each Update reads the reroll, back
 * and pause buttons of player 0. Every change to picks goes through UpdateUI, which asks
 * BeforeElevatorManager for offers and redraws the proposed and validated slots. Reaching the
 * maximum number of picks starts a countdown, and pressing pause once enough are picked skips it.
 * Both paths run FinalMenuValidation, which turns each shown pick into a live contract one at a
 * time and then closes with ExitMenuWithValidation set.
 */
using Magic.UI;
using Magic;
using Magic.Helpers;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine.Serialization;

public class BeforeElevatorUI : UIModule
{
	[I2Term]
	public string timerTerm;
	public TextMeshProUGUI timerText;
	public Animator timerAnimator;

	[I2Term]
	public string nbValidatedContractsTerm;
	public TextMeshProUGUI nbValidatedContractsText;

	public GameObject proposedContractsParent;

	public Localize goBackText;
	[I2Term]
	public string cancelTerm;
	[I2Term]
	public string goBackTerm;
	/// <summary>
	/// Gates all three inputs; it is off during validation and for the frame the menu opens.
	/// </summary>
	public bool InputEnabled { get; private set; } = true;


	/// <summary>
	/// Seconds of countdown after the last allowed pick, decremented by whole seconds.
	/// </summary>
	public float timeBeforeCloseMenuOnContractAll = 3.0f;
	public float timeBetweenContractsToValidate = 0.2f;
	/// <summary>
	/// The final wait subtracts timeBetweenContractsToValidate because the last contract has
	/// already waited that long; e.g. 1.0 - 0.2 leaves 0.8 more seconds.
	/// </summary>
	public float timeAfterLastValidationToLaunch = 1.0f;

	public List<BeforeElevatorContractUI> proposedContractsUI = new List<BeforeElevatorContractUI>();
	public List<BeforeElevatorContractUI> validatedContractsUI = new List<BeforeElevatorContractUI>();

	public TextMeshProUGUI rerollCost;
	public GameObject enoughPart;

	public GameObject selectContractButton;
	public GameObject cancelContractButton;
	public GameObject rerollContractButton;


	public bool ExitMenuWithValidation { get; private set; }

	public List<GameAction> onWeaponFeedbackBegin = new List<GameAction>();
	public MagicAsset beWeaponFeedbackAsset;
	public List<GameAction> onOpenMenuActions = new List<GameAction>();
	public List<GameAction> onCancelMenuActions = new List<GameAction>();
	public List<GameAction> onCloseSuccessMenuActions = new List<GameAction>();
	public List<GameAction> onSwitchButtonActions = new List<GameAction>();
	public List<GameAction> onValidateButtonActions = new List<GameAction>();
	public List<GameAction> onRerollActions = new List<GameAction>();
	public List<GameAction> onCantRerollActions = new List<GameAction>();
	public List<GameAction> onCancelContractActions = new List<GameAction>();
	public List<GameAction> onContractStartActions = new List<GameAction>();
	public List<GameAction> onContractWonActions = new List<GameAction>();
	public List<GameAction> onTickTimer = new List<GameAction>();
	public List<GameAction> onTimerEnd = new List<GameAction>();

	private BeforeElevatorContractUI currentSelectedContract;

	public BeforeElevatorGPE BeforeElevatorGPE { get; set; }

	private DeathApprenticeCurrencyUI currencyUI;

	/// <summary>
	/// True only while FinalTimerCoroutine counts down; it blocks rerolls and lets back or pause
	/// stop the countdown.
	/// </summary>
	private bool waitingToLaunch = false;
	private float timerBeforeLaunch = -1.0f;
	private Coroutine timerCoroutine;
	private Coroutine validationCoroutine;

	/// <summary>
	/// Set from each contract's StartFeedback and cleared by OnFeedbackEnd; FinalMenuValidation
	/// waits frame by frame until it clears.
	/// </summary>
	private bool waitingForFeedback;



	public override void Awake()
	{
		base.Awake();
		ResourceLoader.singleton.LoadSingle(beWeaponFeedbackAsset);
	}

	public void EnableInput(bool enable)
	{
		InputEnabled = enable;
		if (InputEnabled && currentSelectedContract != null)
		{
			EventSystem.current.SetSelectedGameObject(null);
			EventSystem.current.SetSelectedGameObject(currentSelectedContract.gameObject);
			currentSelectedContract.OnSelected();
		}
	}

	public void OnContractSelectedSwitch(BeforeElevatorContractUI selectedContract)
	{
		currentSelectedContract = selectedContract;
		onSwitchButtonActions?.Execute(this);
	}

	/// <summary>
	/// Below the maximum, the next pick's offers are refreshed with the reroll animation. At the
	/// maximum, offers and buttons are hidden and the countdown starts.
	/// </summary>
	public void OnContractChoice(BeforeElevatorContractData contract)
	{
		InputEnabled = true;
		BeforeElevatorManager.singleton.ChooseContract(contract);
		if (BeforeElevatorManager.singleton.CanContractMore == true)
		{
			UpdateUI(true, true, false);
		}
		else
		{
			UpdateUI(false, false, false);
			selectContractButton.SetActive(false);
			rerollContractButton.SetActive(false);
			proposedContractsParent.gameObject.SetActive(false);

			timerCoroutine = StartCoroutine(FinalTimerCoroutine());
		}
	}

	/// <summary>
	/// Pause is only checked when back was not pressed in the same frame; reroll is handled first
	/// and independently.
	/// </summary>
	private void Update()
	{
		if (RerollInput() == true)
		{
			Reroll();
		}

		if (GoBackInput() == true)
		{
			// With no picks, back closes the menu without validating. Otherwise it undoes the last
			// pick and, if the countdown was running, stops it and gives input back.
			if (BeforeElevatorManager.singleton.CurrentChoosedContracts.Count == 0)
			{
				InputEnabled = false;
				onCancelMenuActions?.Execute(this);
				ExitMenuWithValidation = false;
				HideUI(false);
			}
			else
			{
				onCancelContractActions?.Execute(this);
				BeforeElevatorManager.singleton.CancelLastChoosedContract();
				// The roll restored by CancelLastChoosedContract is shown as is; a new roll
				// happens only if that list is empty.
				UpdateUI(false, false, false);

				if(waitingToLaunch)
				{
					StopCoroutine(timerCoroutine);
					waitingToLaunch = false;
					InputEnabled = true;
					currentSelectedContract.OnSelected();
				}
			}
		}
		else if (EnoughInput() == true)
		{
			InputEnabled = false;
			proposedContractsParent.gameObject.SetActive(false);

			if (waitingToLaunch)
			{
				StopCoroutine(timerCoroutine);
				// Shows zero on the timer before validation takes over from the countdown.
				UpdateTimerText(0, true);
				waitingToLaunch = false;
			}

			validationCoroutine = StartCoroutine(FinalMenuValidation());
		}
	}
	public override void DisplayUI(bool instant = true)
	{
		base.DisplayUI(instant);


		if (currencyUI == null)
		{
			currencyUI = SingletonNoEdit<UIModuleManager>.singleton.GetModule("HUD_Currency") as DeathApprenticeCurrencyUI;
		}
		currencyUI.ShowCurrencyCount(BeforeElevatorManager.singleton.data.RerollCurrency, true, false);

		// Needs at least one proposed slot; the first one gets focus when input is enabled.
		currentSelectedContract = proposedContractsUI[0];

		onOpenMenuActions?.Execute(this);

		// Rolls only when no offers are pending, so reopening keeps the last offers.
		UpdateUI(BeforeElevatorManager.singleton.CurrentProposedContracts.Count == 0, false, false);
		ExitMenuWithValidation = false;
		InputEnabled = false;

		// Input stays off this frame, so Update reads no button presses until the delayed
		// EnableInput runs.
		MagicUtility.RunAfter(() => EnableInput(true), Time.unscaledDeltaTime, true);
	}


	public override void HideUI(bool instant = true)
	{
		base.HideUI(instant);
		currencyUI?.ShowCurrencyCount(BeforeElevatorManager.singleton.data.RerollCurrency, false, true);
		DAPauseManager.singleton.EnableMenuInputRule(false);
	}

	private void SuccessExitUI()
	{
		onCloseSuccessMenuActions?.Execute(this);
		ExitMenuWithValidation = true;
		HideUI(false);
	}

	// Update the UI for the "Enough" part
	// (will hide and show off, canvas force update to display it correctly)
	private void UpdateEnoughUI()
	{
		enoughPart?.SetActive(BeforeElevatorManager.singleton.HasEnoughContracts);

		Canvas.ForceUpdateCanvases();
	}

	// Update the UI with the events
	// This function must be called every changes to contracts
	private void UpdateUI(bool forceRefreshProposedContracts, bool rerollAnim, bool fromReroll)
	{
		proposedContractsParent.gameObject.SetActive(true);
		RefreshProposedContracts(forceRefreshProposedContracts, rerollAnim, fromReroll);
		RefreshValidatedContracts();

		rerollCost.SetText(BeforeElevatorManager.singleton.data.RerollAmount.ToString());
		nbValidatedContractsText.SetText(string.Format(LocalizationManager.GetTermTranslation(nbValidatedContractsTerm), BeforeElevatorManager.singleton.CurrentChoosedContracts.Count, BeforeElevatorManager.singleton.data.MaxChoosableQuests));

		UpdateEnoughUI();

		// Back reads as go back with no picks and cancel otherwise, matching the two branches in
		// Update.
		goBackText.Term = BeforeElevatorManager.singleton.CurrentChoosedContracts.Count == 0 ? goBackTerm : cancelTerm;
		timerText.gameObject.SetActive(false);

		selectContractButton.SetActive(true);
		rerollContractButton.SetActive(true);

		Canvas.ForceUpdateCanvases();

	}

	private void RefreshProposedContracts(bool forceRefreshProposed, bool rerollAnim, bool fromReroll)
	{
		if (forceRefreshProposed || BeforeElevatorManager.singleton.CurrentProposedContracts.Count == 0)
		{
			BeforeElevatorManager.singleton.RefreshCurrentProposedContracts(fromReroll);
		}

		RefreshContractsUI(BeforeElevatorManager.singleton.CurrentProposedContracts, proposedContractsUI, rerollAnim);
	}

	private void RefreshValidatedContracts()
	{
		RefreshContractsUI(BeforeElevatorManager.singleton.CurrentChoosedContracts, validatedContractsUI, false);
	}

	/// <summary>
	/// Same slot filling as the pause menu, except that slots get this UI as owner and true as the
	/// last argument.
	/// </summary>
	private void RefreshContractsUI(List<BeforeElevatorContractData> contracts, List<BeforeElevatorContractUI> contractsUI, bool rerollAnim)
	{
		for (int i = 0; i < contractsUI.Count; i++)
		{
			if (i > contracts.Count - 1)
			{
				contractsUI[i].gameObject.SetActive(false);
				continue;
			}

			BeforeElevatorContractUI contractUI = contractsUI[i];
			contractUI.InitUI(contracts[i], this, true);
			contractUI.gameObject.SetActive(true);

			if(rerollAnim)
				contractUI.PlayRerollAnim();
		}

	}

	private void Reroll()
	{
		// Spends RerollAmount of RerollCurrency from collectible slot 0 before rolling. fromReroll
		// true makes the manager replace the cached roll for this pick count.
		if (HasEnoughToReroll())
		{
			PlayerData.instance.SpendCollectible(0, BeforeElevatorManager.singleton.data.RerollCurrency, BeforeElevatorManager.singleton.data.RerollAmount);
			UpdateUI(true, true, true);

			onRerollActions?.Execute(this);
		}
		else
		{
			// Pas assez d'argent
			onCantRerollActions?.Execute(this);
		}
	}

	// Cannot reroll while waiting to launch or if not enabled
	private bool RerollInput()
	{
		if (InputEnabled == false || waitingToLaunch)
			return false;


		return ReInput.players.GetPlayer(0).GetButtonDown((int)ECustomAction.UI_REROLL);
	}

	// Cannot Back if not enabled
	private bool GoBackInput()
	{
		if (InputEnabled == false)
			return false;

		return ReInput.players.GetPlayer(0).GetButtonDown((int)ECustomAction.UI_BACK);
	}

	// Cannot validate if not enabled or don't have enough
	private bool EnoughInput()
	{
		// Pause validates only once the minimum pick count is reached.
		return InputEnabled == true && ReInput.players.GetPlayer(0).GetButtonDown((int)ECustomAction.UI_PAUSE) && BeforeElevatorManager.singleton.HasEnoughContracts;
	}

	private bool HasEnoughToReroll()
	{
		return PlayerData.instance.GetCollectibleCount(0, BeforeElevatorManager.singleton.data.RerollCurrency) >= BeforeElevatorManager.singleton.data.RerollAmount;
	}

	/// <summary>
	/// Counts in real-time seconds, so a timeScale of 0 does not stop it. E.g. 3.0 shows 3, 2, 1, 0
	/// and ticks four times before validation starts.
	/// </summary>
	private IEnumerator FinalTimerCoroutine()
	{
		waitingToLaunch = true;
		timerBeforeLaunch = timeBeforeCloseMenuOnContractAll;

		timerText.gameObject.SetActive(true);
		UpdateTimerText(timerBeforeLaunch, false);

		onTickTimer?.Execute(this);
		while (timerBeforeLaunch > 0.0f)
		{
			yield return new WaitForSecondsRealtime(1.0f);
			timerBeforeLaunch -= 1.0f;

			UpdateTimerText(timerBeforeLaunch, true);

			onTickTimer?.Execute(this);
		}

		onTimerEnd.Execute(this);

		InputEnabled = false;
		waitingToLaunch = false;

		validationCoroutine = StartCoroutine(FinalMenuValidation());

		timerCoroutine = null;
	}

	private void UpdateTimerText(float timer, bool anim)
	{
		string currentTerm = LocalizationManager.GetTermTranslation(timerTerm);
		timerText.SetText(string.Format(currentTerm, timer));

		if (anim)
		{
			timerAnimator.SetTrigger("Glow");
		}
	}

	/// <summary>
	/// Goes through validated slots in order. A slot counts only if it is active in the hierarchy,
	/// which RefreshValidatedContracts sets for picked contracts.
	/// </summary>
	private IEnumerator FinalMenuValidation()
	{
		timerText.gameObject.SetActive(false);
		enoughPart.SetActive(false);

		cancelContractButton.SetActive(false);

		BeforeElevatorGPE.LaunchConfirmAnim();

		foreach (BeforeElevatorContractUI contractUI in validatedContractsUI)
		{
			if (contractUI.gameObject.activeInHierarchy)
			{
				// The instance is created before its feedback plays. ApplyLastContractEffects
				// after the wait relies on it still being the newest instance.
				BeforeElevatorManager.singleton.AddToCurrentContracts(contractUI.AssociatedContract);
				var putRef = BeforeElevatorManager.singleton.GetContract(contractUI.AssociatedContract);
				// When StartFeedback returns false, nothing is awaited and effects apply at once.
				waitingForFeedback = contractUI.StartFeedback();
				if (waitingForFeedback)
					contractUI.OnFeedbackDoneOnce += OnFeedbackEnd;

				while (waitingForFeedback)
					yield return null;

				BeforeElevatorManager.singleton.ApplyLastContractEffects();
				currencyUI?.UpdateCurrencyValue(false); // to update the collectible count after the contract effects (e.g Life Pod gives currencies)

				contractUI.Refresh(false);
				contractUI.PlayFinalValidationAnim();

				// The state is read after effects apply, so a contract already in SUCCESS plays
				// the won actions instead of the start actions.
				if (BeforeElevatorManager.singleton.GetContractState(contractUI.AssociatedContract) ==
				    BeforeElevatorContract.EState.SUCCESS)
				{
					onContractWonActions?.Execute(this);
				}
				else
				{
					onContractStartActions?.Execute(this);
				}

				// Small delay between feedback
				yield return new WaitForSecondsRealtime(timeBetweenContractsToValidate);
			}
		}

		yield return new WaitForSecondsRealtime(timeAfterLastValidationToLaunch - timeBetweenContractsToValidate);
		SuccessExitUI();
	}

	private void OnFeedbackEnd()
	{
		waitingForFeedback = false;
	}

	public void OnPlayerDeath(DeathManager deathMng)
	{
		// Cancels picks one at a time, capped at 20 iterations. It then stops both coroutines and
		// hides the menu instantly without validating.
		for (int i = 0; BeforeElevatorManager.singleton.CurrentChoosedContracts.Count > 0 && i < 20; i++)
        {
			BeforeElevatorManager.singleton.CancelLastChoosedContract();
		}

		if(validationCoroutine != null)
        {
			StopCoroutine(validationCoroutine);
		}

		if(timerCoroutine != null)
		{
			StopCoroutine(timerCoroutine);
			timerCoroutine = null;
		}
		waitingToLaunch = false;

		onCancelMenuActions?.Execute(this);
		HideUI(true);
	}
}
