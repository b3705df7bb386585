/*
 * Shows a tabbed shop of contracts and handles buying them. DisplayUI pauses the game, opens tab
 * index 1 and asks ContractorManager for the visible contracts of that tab's category, taking one
 * pooled element from the pool for each contract that is not locked. Each frame, Update reads the
 * first Rewired player's vertical axis to move the selection: one step at once, then repeated
 * steps from a coroutine while the stick is held. It also keeps the selection in view, handles the
 * buy and cancel buttons, and changes tabs from the first spawned player's input. Whenever the
 * selection changes, the SelectedContract setter refreshes the highlight, title, description,
 * currency and debug text. HideUI refreshes unlocked items only if something was bought during the
 * visit.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using Magic.Helpers;
using Magic.Gameplay.GameRunEvents;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Magic.UI;
using Magic.Packages.MagicLoading.Runtime.Loading;

public class ContractorUI : Magic.UI.UIModule
{
	#region Variables
	
	/// <summary>
	/// One entry per tab: the localization term for its title and the reward category whose
	/// contracts it lists.
	/// </summary>
	[System.Serializable]
	public class TabInfo
	{
		[Magic.Helpers.I2Term]
		public string tabTitleTerm;
		public ContractData.ECategory tabRewardTypes = ContractData.ECategory.FOOD;
	}
	/// <summary>
	/// currentTabIndex indexes this list, and DisplayUI starts at index 1, so at least two entries
	/// are needed.
	/// </summary>
	public List<TabInfo> tabsInfos = new List<TabInfo>();
	/// <summary>
	/// UpdateTabsTitle writes indexes 0, 1 and 2 as the previous, current and next tab labels, so
	/// three labels are required.
	/// </summary>
	public List<TextMeshProUGUI> tabsText = new List<TextMeshProUGUI>();
	public GameObject previousTabInput;
	public GameObject nextTabInput;
	public TextMeshProUGUI selectedContractTitle;
	public Localize categoryDesc;
	public Localize selectedContractDesc;
	public TextMeshProUGUI selectedContractDescText;
	/// <summary>
	/// InstantiateUIForContract only tracks instances that carry a ContractorContractElementUI.
	/// </summary>
	public MagicAsset contractPrefab;
	public Transform contractsFolder;
	public ScrollRect scrollRect;
	public GameObject topArrow, botArrow;
	public TextMeshProUGUI currencyNumberText;
	public Image currencyImage;
	/// <summary>
	/// With the defaults, holding the stick steps once at once, again after just over 1 s, then
	/// every 0.33 s of real time.
	/// </summary>
	public float scrollOneElementByTime = .33f;
	public float timeToScroll = 1f;
	/// <summary>
	/// When false, contracts in the BUYED state are left out of the list.
	/// </summary>
	public bool displayBuyedContracts = true;
	/// <summary>
	/// When false, buyPopup is never read and buys apply at once.
	/// </summary>
	public bool buyConfirmationPopup = true;
	public ContractorUIPopup buyPopup;
	public List<GameAction> onEnterMenuActions = new List<GameAction>();
	public List<GameAction> onExitMenuActions = new List<GameAction>();
	public List<GameAction> onScrollActions = new List<GameAction>();
	public List<GameAction> onBuyItemActions = new List<GameAction>();
	public List<GameAction> onAlreadyBoughtItemActions = new List<GameAction>();
	public List<GameAction> onCantBuyItemActions = new List<GameAction>();
	public List<GameAction> onTabChangeActions = new List<GameAction>();
	
	/// <summary>
	/// Pooled elements in display order; ChangeSelected steps through this index and
	/// EmptyCurrentList returns them to the pool.
	/// </summary>
	List<ContractorContractElementUI> instantiatedContractsUI = new List<ContractorContractElementUI>();
	
	int currentTabIndex = 0;
	ContractorContractElementUI selectedContract;
	/// <summary>
	/// Refilled per tab and also scanned by CheckHasMaxDiscount.
	/// </summary>
	List<Contract> contracts = new List<Contract>();
	/// <summary>
	/// Set by HideUI and cleared by DisplayUI, so a cancel press cannot hide twice.
	/// </summary>
	bool isHiding;

	/// <summary>
	/// Cleared by DisplayUI, set by OnConfirmBuy, read by HideUI.
	/// </summary>
	public bool HasBuySomething
	{
		get; set;
	} = false;

	/// <summary>
	/// Hold-to-repeat state; reset when the axis returns inside the dead zone or the object is
	/// disabled.
	/// </summary>
	bool isFirstVerticalMovement = true;
	float elapsedScrollTime = 0f;
	bool isScrolling = false;
	const float SCROLL_STEP = 0.01f;

	/// <summary>
	/// While this is true, Update returns at once so the popup alone handles input.
	/// </summary>
	bool IsPopupDisplayed
	{
		get
		{
			if (!buyConfirmationPopup)
			{
				return false;
			}

			return buyPopup.gameObject.activeInHierarchy;
		}
	}
    #endregion Variables

    #region Accessors
    /// <summary>
    /// Assigning the element already selected does nothing; null is allowed and clears the
    /// highlight and description.
    /// </summary>
    ContractorContractElementUI SelectedContract
	{
		get { return selectedContract; }
		set
		{
			if (selectedContract != value)
			{
				selectedContract?.Highlight(false);
				selectedContract = value;
				selectedContract?.Highlight(true);
				UpdateSelectedContractTitle();
				UpdateSelectedContractDesc();
				UpdateCurrency();
				ShowDebugUI();
			}
		}
	}
    #endregion Accessors
    #region UnityAPI

    /// <summary>
    /// Clearing isScrolling ends the repeat coroutine's loop, and the elements go back to the pool.
    /// </summary>
    void OnDisable()
	{
		isScrolling = false;
		isFirstVerticalMovement = true;
		EmptyCurrentList();
	}
	/// <summary>
	/// Set by OnConfirmBuy so that the next Update returns before reading any input.
	/// </summary>
	bool needAFrame = false;

	void Update()
	{
		if (IsPopupDisplayed)
		{
			return;
		}
		if (needAFrame)
		{
			needAFrame = false;
			return;
		}

		// Clears the Unity UI selection every frame, because this menu moves its own selection.
		EventSystem.current.SetSelectedGameObject(null);
		// Rewired action id read as the vertical axis.
		const int IDUIVERTICAL = 22;
		if (Rewired.ReInput.players.Players.Count > 0)
		{
			Rewired.Player player = Rewired.ReInput.players.Players[0];
            if (player != null)
			{
				if (player.GetButtonDown(RewiredActions.UICancel) && !isHiding)
				{
					HideUI(true);
					return;
				}

				float verticalAxis = player.GetAxis(IDUIVERTICAL);
				
				// Dead zone of 0.3. A negative axis calls ChangeSelected(true), which moves to the
				// next index; for example, -0.8 selects the element below.
				if (Mathf.Abs(verticalAxis) > 0.3f)
				{
					if (isFirstVerticalMovement)
					{
						isFirstVerticalMovement = false;
						ChangeSelected(verticalAxis < 0);
					}

					elapsedScrollTime += Time.unscaledDeltaTime;

					// The isScrolling guard keeps a single repeat coroutine running per hold.
					if (elapsedScrollTime > timeToScroll && !isScrolling)
					{
						isScrolling = true;
						StartCoroutine(ScrollEverySeconds(verticalAxis < 0));
					}
				}
				else
				{
					elapsedScrollTime = 0f;
					isScrolling = false;
					isFirstVerticalMovement = true;
				}

				// Runs every frame, so the list follows any selection change.
				ScrollUntilSelectedItemVisible();

				if (SelectedContract != null && player.GetButtonDown((int)InputHandler.InputTypeEnum.Button5Gameplay) == true)
				{
					// A buyable contract goes to the popup or straight to OnConfirmBuy. Otherwise
					// the can't-buy animation plays, and IsBuyed decides which action list fires.
					if (SelectedContract.AssociatedContract.CanBuyContract())
					{
						if (buyConfirmationPopup)
						{
							buyPopup.Display(OnConfirmBuy, OnCancelBuy);
						}
						else
						{
							OnConfirmBuy();
						}
					}
					else
					{
						SelectedContract.LaunchCantbuyAnim();
						if (SelectedContract.AssociatedContract.IsBuyed)
						{
							onAlreadyBoughtItemActions?.Execute(this);
						}
						else
						{
							onCantBuyItemActions?.Execute(this);
						}
					}
				}
			}
		}
		// Tabs are read from the first spawned player's input handler, not from Rewired; after a
		// change, Update returns and the arrows update next frame.
		if (PlayerSpawner.AtLeastOneSpawnedPlayer())
		{
			UserControllableSimple firstPlayer = PlayerSpawner.GetFirstPlayer();
			if (firstPlayer.inputHandler.GetInputValue((int)InputHandler.InputTypeEnum.ChangeMenuCategoryLeftGameplay) == true)
			{
				ChangeTab(false);
				return;
			}
			else if (firstPlayer.inputHandler.GetInputValue((int)InputHandler.InputTypeEnum.ChangeMenuCategoryRightGameplay) == true)
			{
				ChangeTab(true);
				return;
			}
		}
		

		// Arrows appear only when the content is taller than the viewport. The bottom arrow shows
		// unless the list is at the bottom (position 0), and the top arrow shows unless it is at
		// the top (position 1).
		bool needArrows = scrollRect.content.rect.height > scrollRect.viewport.rect.height;
		botArrow.SetActive(needArrows && scrollRect.verticalNormalizedPosition > 0.01f);
		topArrow.SetActive(needArrows && scrollRect.verticalNormalizedPosition < 0.99f);
	}

	public override void DisplayUI(bool instant = true)
	{
		base.DisplayUI(instant);
		
		onEnterMenuActions?.Execute(this);
		// 1 is the top of the ScrollRect.
		scrollRect.verticalNormalizedPosition = 1f;
		PauseManager.PauseGame();
		DAPauseManager.singleton.EnableMenuInputRule();
		isHiding = false;
		// Always opens on the second tab.
		currentTabIndex = 1;
		DisplayContractsForCurrentCategory();
		UpdateTabsTitle();
		UpdateSelectedContractTitle();
		UpdateCurrency();
		CheckHasMaxDiscount();
		// Turning each LayoutGroup off and on makes it lay out the newly pooled elements again.
		foreach (LayoutGroup lg in gameObject.GetComponentsInChildren<LayoutGroup>())
		{
			lg.enabled = false;
			lg.enabled = true;
		}
		HasBuySomething = false;
	}

	/// <summary>
	/// Returns null when nothing is selected.
	/// </summary>
	public ContractData GetSelectedContractData()
	{
		if (SelectedContract != null)
		{
			return selectedContract.AssociatedContract.Data;
		}
		return null;
	}
	public override void HideUI(bool instant = true)
	{
		if(HasBuySomething == true)
		{
			//Updating the unlocked items if we have buy something in the shop.
			SingletonNoEdit<UnlockedItemManager>.singleton?.RefreshUnlockedItems();
		}

		base.HideUI(instant);
		// The selection is cleared before the elements are released, so the highlight is removed
		// while they still exist.
		SelectedContract = null;
		EmptyCurrentList();
		PauseManager.ResumeGame();
		DAPauseManager.singleton.EnableMenuInputRule(false);
		isHiding = true;
		onExitMenuActions?.Execute(this);
		SingletonNoEdit<ContractorInsightManager>.singleton.DisplayInsight();
	}
	/// <summary>
	/// Sends at most one event per call, for the first contract in the current tab's list that has
	/// the maximum discount.
	/// </summary>
	public void CheckHasMaxDiscount()
	{
		foreach (Contract c in contracts)
		{
			if (c.HasMaxDiscount())
			{
				GameRunEvent evt = new HasMaxDiscountContractGameRunEvent(0);
				SingletonNoEdit<GameRunManager>.singleton.SendGameRunEvent(evt);
				return;
			}
		}
	}

	void UpdateCurrency()
	{
		// With no selection, the sprite and count keep their previous values.
		if (SelectedContract != null)
		{
			currencyImage.sprite = SingletonSerializedScriptableObject<CollectibleSpritesList>.Instance.collectiblesSprites[SelectedContract.AssociatedContract.Data.ContractReward.CurrencyType];
			currencyNumberText.SetText(PlayerData.instance.GetCollectibleCount(0, SelectedContract.AssociatedContract.Data.ContractReward.CurrencyType).ToString());
		}
	}

	void DisplayContractsForCurrentCategory()
	{
		// Clears the selection first, so the setter does not touch elements that are about to be
		// released.
		SelectedContract = null;
		EmptyCurrentList();
		contracts.Clear();
		SingletonNoEdit<ContractorManager>.singleton.FillContractsSorted(ContractData.EType.VISIBLE, tabsInfos[currentTabIndex].tabRewardTypes, ref contracts);
		foreach (Contract contract in contracts)
		{
			if (contract.ContractState != Contract.EContractState.BUYED)
			{
				// For contracts not yet bought, a quest is created when the current quest has no
				// data.
				if (contract.CurrentQuest != null)
				{
					if (contract.CurrentQuest.Data == null)
					{
						contract.CreateQuestForCurrentState(true);
					}
				}
			}

			// Locked contracts are never shown.
			if (contract.ContractState != Contract.EContractState.LOCKED)
			{
				if (displayBuyedContracts || contract.ContractState != Contract.EContractState.BUYED)
				{
					InstantiateUIForContract(contract);
				}
			}
		}

		// An empty tab leaves the selection null, so the title falls back to the tab title and the
		// description is hidden.
		if (instantiatedContractsUI.Count > 0)
		{
			SelectedContract = instantiatedContractsUI[0];
			selectedContractDescText.text = SelectedContract.AssociatedContract.Data.GetDescription();
		}
	}

	void InstantiateUIForContract(Contract contract)
	{
		(GameObject contractObj,PooledObject poolInfo) = PoolManager.Instantiate(contractPrefab, contractsFolder);
		contractObj.SetActive(true);
		contractObj.transform.localScale = Vector3.one;
		// The scale is reset to one, because pooled instances may come back with another scale.
		contractObj.transform.SetParent(contractsFolder);
		ContractorContractElementUI contractUI = contractObj.GetComponent<ContractorContractElementUI>();
		// If InitUI throws, the instance goes back to the pool and is never listed, so the other
		// contracts still display.
		try
		{
			if (contractUI)
			{
				contractUI.InitUI(contract);
				instantiatedContractsUI.Add(contractUI);
			}
		}
		catch
		{
			PoolManager.Release(poolInfo, false, true);
		}
	}

	void EmptyCurrentList()
	{
		foreach (ContractorContractElementUI clone in instantiatedContractsUI)
		{
			// Null entries are skipped; each element is detached from the folder before it is
			// released.
			if (clone != null)
			{
				clone.transform.SetParent(null);
				PoolManager.Release(clone.gameObject.GetComponent<PooledObject>(), false, true);
			}
		}
		instantiatedContractsUI.Clear();
	}
	
    /// <summary>
    /// Tab indexes clamp and do not wrap. With 3 tabs at index 2, a right press changes nothing and
    /// fires no actions.
    /// </summary>
    void ChangeTab(bool increase)
    {
        bool changedTab = false;

        if (increase && currentTabIndex + 1 < tabsInfos.Count)
        {
            currentTabIndex++;
            changedTab = true;
        }
        else if (!increase && currentTabIndex > 0)
        {
            currentTabIndex--;
            changedTab = true;
        }
        
        if (changedTab)
        {
            DisplayContractsForCurrentCategory();
            UpdateTabsTitle();
            UpdateSelectedContractTitle();
            onTabChangeActions?.Execute(this);
        }
    }

	void UpdateTabsTitle()
	{
		bool previousTab = currentTabIndex - 1 >= 0;
		bool nextTab = currentTabIndex + 1 < tabsInfos.Count;
		// At index 0, the left label is empty and the previous-tab prompt is hidden.
		tabsText[0].SetText(previousTab ? LocalizationManager.GetTermTranslation(tabsInfos[currentTabIndex - 1].tabTitleTerm) : "");
		tabsText[1].SetText(LocalizationManager.GetTermTranslation(tabsInfos[currentTabIndex].tabTitleTerm));
		tabsText[2].SetText(nextTab ? LocalizationManager.GetTermTranslation(tabsInfos[currentTabIndex + 1].tabTitleTerm) : "");
		previousTabInput.SetActive(previousTab);
		nextTabInput.SetActive(nextTab);
	}

	void UpdateSelectedContractTitle()
	{
		// Falls back to the tab title when nothing is selected or the contract is locked.
		if (selectedContract == null || !selectedContract.AssociatedContract.IsUnlocked)
		{
			selectedContractTitle.SetText(LocalizationManager.GetTermTranslation(tabsInfos[currentTabIndex].tabTitleTerm));
			return;
		}
		selectedContractTitle.SetText(LocalizationManager.GetTranslation(selectedContract.AssociatedContract.Data.ContractReward.TitleTerm));
	}

	void UpdateSelectedContractDesc()
	{
		if (selectedContract == null)
		{
			selectedContractDesc.gameObject.SetActive(false);
			return;
		}
		
		// The description is shown only for an unlocked contract.
		if (selectedContract.AssociatedContract.IsUnlocked)
		{
			selectedContractDesc.gameObject.SetActive(true);
			selectedContractDescText.text = SelectedContract.AssociatedContract.Data.GetDescription();
		}
		else
		{
			selectedContractDesc.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Steps first, then waits in real time, which Time.timeScale does not affect.
    /// </summary>
    IEnumerator ScrollEverySeconds(bool up)
    {
        while (isScrolling)
        {
            ChangeSelected(up);
            yield return new WaitForSecondsRealtime(scrollOneElementByTime);
        }
    }

    /// <summary>
    /// Does nothing without a selection. The index clamps: with 5 elements at index 4, moving up
    /// stays at 4 and onScrollActions does not fire.
    /// </summary>
    void ChangeSelected(bool up) //true = up | false = down
    {
        if (selectedContract != null)
        {
            int contractIndex = instantiatedContractsUI.IndexOf(SelectedContract);

            int newSelectedContract = up ? contractIndex + 1 : contractIndex - 1;
            if (newSelectedContract >= instantiatedContractsUI.Count)
            {
                newSelectedContract = instantiatedContractsUI.Count - 1;
            }
            else if (newSelectedContract < 0)
            {
                newSelectedContract = 0;
            }
            SelectedContract = instantiatedContractsUI[newSelectedContract];

            if (contractIndex != newSelectedContract)
            {
                onScrollActions?.Execute(this);
            }
        }
    }

    /// <summary>
    /// Moves the scroll position in steps of 0.01 within a single frame, at most 100 steps in each
    /// direction, until the selected element fits the viewport. The final clamp keeps the position
    /// in 0 to 1.
    /// </summary>
    void ScrollUntilSelectedItemVisible()
    {
        if (SelectedContract == null)
        {
            return;
        }

        RectTransform selectedElementRect = SelectedContract.GetComponent<RectTransform>();
        const float ScrollStep = 0.01f;

        // Up:
        float scrollBottomThreshold = 0;
        float scrollTopThreshold = scrollRect.viewport.rect.height;
        // The distance of the element's upper edge below the viewport top. For y = -250, height
        // 100 and content y 300, this gives 250 - 50 - 300 = -100; below zero, the list scrolls
        // up.
        float selectedContractPosBot = Mathf.Abs(selectedElementRect.localPosition.y) - selectedElementRect.rect.height / 2f - scrollRect.content.localPosition.y;

        const int MaxTries = 100;
        int NbFrame = MaxTries;

        while (NbFrame > 0 && selectedContractPosBot < scrollBottomThreshold && scrollRect.verticalNormalizedPosition < 1)
        {
            selectedContractPosBot = Mathf.Abs(selectedElementRect.localPosition.y) - selectedElementRect.rect.height / 2f - scrollRect.content.localPosition.y;
            scrollRect.verticalNormalizedPosition += ScrollStep;
            --NbFrame;
        }
        // Down:
        float selectedContractPosTop = Mathf.Abs(selectedElementRect.localPosition.y) + selectedElementRect.rect.height / 2f - scrollRect.content.localPosition.y;
        NbFrame = MaxTries;
        while (NbFrame > 0 && selectedContractPosTop > scrollTopThreshold && scrollRect.verticalNormalizedPosition > 0)
        {
            selectedContractPosTop = Mathf.Abs(selectedElementRect.localPosition.y) + selectedElementRect.rect.height / 2f - scrollRect.content.localPosition.y;
            scrollRect.verticalNormalizedPosition -= ScrollStep;
            --NbFrame;
        }
        // Clamp:
        scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
    }

    /// <summary>
    /// Refreshes the currency after the buy so the shown count matches the new balance.
    /// </summary>
    void OnConfirmBuy()
    {
	    needAFrame = true;
	    SelectedContract.AssociatedContract.BuyContract();
	    SelectedContract.RefreshUI();
	    SelectedContract.Highlight(true);
	    SelectedContract.LaunchBuyAnim();
	    UpdateCurrency();
	    onBuyItemActions?.Execute(this);
	    HasBuySomething = true;
    }

    void OnCancelBuy()
    {
	    // Cancelling leaves no frame to skip.
	    needAFrame = false;
    }

    void ExecuteActions(List<GameAction> actions)
    {
	    foreach (GameAction action in actions)
	    {
		    action.Action(this);
	    }
    }
    #endregion Unity API

    #region Debug UI
	/// <summary>
	/// Only acts when a module named DebugUI exists and is a DebugUIAll. With no selection, the
	/// entry is set to null.
	/// </summary>
	void ShowDebugUI()
    {
        DebugUIAll debugUIAll = (SingletonNoEdit<UIModuleManager>.singleton.GetModule("DebugUI")) as DebugUIAll;
        if (debugUIAll != null)
        {
			debugUIData.value = SelectedContract?.AssociatedContract.Data.name;
			debugUIAll.DebugScriptToUiText["Current BE Contract Data"] = SelectedContract != null ? debugUIData : null;
		}   
    }
	/// <summary>
	/// One instance, reused for every update.
	/// </summary>
	protected DebugUIDataStruc debugUIData = new DebugUIDataStruc();
    #endregion Debug UI
}
