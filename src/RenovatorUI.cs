/*
 * Runs a paused, controller-driven menu where contracts, grouped under foldable slot rows, are
 * bought or toggled as selected, one category tab at a time. DisplayUI pauses the game and builds
 * pooled slot and contract rows for the first tab. DisplayContractsForCurrentCategory rebuilds
 * them on each tab or filter change, and EmptyCurrentList returns them to the pool. Update polls
 * input every frame, but does nothing while the buy popup is shown or for one frame after a
 * purchase. Selection steps through one flat list of slot and contract rows in creation order, and
 * the view is nudged each frame so the highlighted row stays on screen.
 */
using Magic;
using Magic.EventSystem.Actions;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Magic.Helpers.CollectibleCategory;
using static UnityEngine.EventSystems.EventTrigger;

public partial class RenovatorUI : UIModule
{
    [Serializable]
    public class TabInfo
    {
        [I2Term] public string tabTitleTerm;
        public ContractData.ECategory tabRewardTypes = ContractData.ECategory.FOOD;
    }

    public List<I2.Loc.Localize> tabsText = new List<I2.Loc.Localize>();

    public GameObject previousTabInput;
    public GameObject nextTabInput;

    public I2.Loc.Localize categoryDesc;

    public MagicAsset contractPrefab;
    public MagicAsset slotPrefab;
    public Transform contractsFolder;
    public ScrollRect scrollRect;
    public GameObject topArrow;
    public GameObject botArrow;
    public TMPro.TextMeshProUGUI currencyNumberText;
    public Image currencyImage;
    /// <summary>
    /// Index used by UpdateCurrency both into the collectible sprite list and as the CURRENCIES
    /// collectible whose count is shown.
    /// </summary>
    [Collectible] public int currencyType = 0;
    public I2.Loc.Localize validateButtonText;

    /// <summary>
    /// Terms that ChangeSelected puts on validateButtonText: validateSelectItem for a bought
    /// contract, validateBuyItem for an unbought one, validateOpenSlot for a slot row.
    /// </summary>
    [I2Term] public string validateSelectItem;
    [I2Term] public string validateBuyItem;
    [I2Term] public string validateOpenSlot;

    public ContractorUIPopup buyPopup;

    /// <summary>
    /// Real-time delay between steps once auto-scroll runs. For example, 0.33 moves about three
    /// rows per second while the stick is held.
    /// </summary>
    public float scrollOneElementByTime = 0.33f;

    /// <summary>
    /// Seconds the vertical axis must stay past the 0.3 dead zone before auto-scroll starts,
    /// counted with unscaled delta time.
    /// </summary>
    public float timeToScroll = 1.0f;

    /// <summary>
    /// When false, bought contracts get no row. When buyConfirmationPopup is false, buyPopup is
    /// never read and never blocks input.
    /// </summary>
    public bool displayBuyedContracts = true;
    public bool buyConfirmationPopup = true;



    /// <summary>
    /// Each list is executed with this UI as argument at the matching moment; every call site uses
    /// the null-conditional Execute.
    /// </summary>
    [SerializeField] public List<GameAction> onEnterMenuActions = new List<GameAction>(); 
    [SerializeField] public List<GameAction> onExitMenuActions = new List<GameAction>(); 
    [SerializeField] public List<GameAction> onScrollActions = new List<GameAction>(); 
    [SerializeField] public List<GameAction> onBuyItemActions = new List<GameAction>(); 
    [SerializeField] public List<GameAction> onChangeSelectedItemActions = new List<GameAction>(); 
    [SerializeField] public List<GameAction> onCloseOpenSlotActions = new List<GameAction>();
    [SerializeField] public List<GameAction> onCantBuyItemActions = new List<GameAction>();
    [SerializeField] public List<GameAction> onTabChangeActions = new List<GameAction>();
    [SerializeField] public List<GameAction> onSortChangeActions = new List<GameAction>();
	
	
    /// <summary>
    /// Set by HideUI and cleared by DisplayUI, so the pause button cannot hide the menu a second
    /// time.
    /// </summary>
    private bool isHiding;

    /// <summary>
    /// Typed lists of the live pooled rows, used to release them and to walk every slot for
    /// open/close-all.
    /// </summary>
    private List<RenovatorContractElementUI> instantiatedContractsUI = new List<RenovatorContractElementUI>();
    private List<RenovatorSlotElementUI> instantiatedSlotsUI = new List<RenovatorSlotElementUI>();

    /// <summary>
    /// All slot and contract rows in creation order, each slot followed by its visible contracts;
    /// ChangeSelected moves through this list by index.
    /// </summary>
    private List<IUIInfo> instatiatedUI = new List<IUIInfo>();
    private List<Contract> contracts = new List< Contract>();

    private int currentTabIndex;
    private IUIInfo selectedUI;
    /// <summary>
    /// True until the stick leaves the dead zone, so the first push moves one row at once, before
    /// the hold timer can start auto-scroll.
    /// </summary>
    private bool isFirstVerticalMovement = true;
    private float elapsedScrollTime = 0;
    /// <summary>
    /// Stops a second ScrollEverySeconds coroutine from starting, and ends the running one when set
    /// back to false.
    /// </summary>
    private bool isScrolling;

    /// <summary>
    /// Normalized step per loop pass in ScrollUntilSelectedItemVisible; about 100 passes cross the
    /// whole content.
    /// </summary>
    private const float SCROLL_STEP = 0.01f;

    /// <summary>
    /// Set by OnConfirmBuy; Update consumes it by returning early once, so no input is read on the
    /// next frame.
    /// </summary>
    private bool needAFrame = false;

    /// <summary>
    /// Both reset on each DisplayUI. HasSomethingChange makes HideUI raise the manager's
    /// OnRenovatorChoiceChange.
    /// </summary>
    public bool HasBuySomething { get; set; } = false;
    public bool HasSomethingChange { get; set; } = false;
    /// <summary>
    /// Filter flipped by the sort button: when true, only bought contracts are listed. DisplayUI
    /// resets it to false.
    /// </summary>
    private bool hideNotSelectable;
    private bool IsPopupDisplayed
    {
        get
        {
            if (buyConfirmationPopup == false)
                return false;

            return buyPopup.gameObject.activeInHierarchy;
        }
    }
    /// <summary>
    /// Assigning a different row moves the highlight from the old row to the new one and refreshes
    /// the currency display. Assigning the current value does nothing.
    /// </summary>
    private IUIInfo SelectedUI
    {
        get => selectedUI;
        set
        {
            if (selectedUI != value)
            {
                if (selectedUI != null)
                    selectedUI.HighlightUI(false);

                selectedUI = value;

                if (selectedUI != null)
                    selectedUI.HighlightUI(true);

                UpdateCurrency();
            }
        }
    }

    protected DebugUIDataStruc debugUIData = new DebugUIDataStruc();

    /// <summary>
    /// Resets the stick state so the next opening starts clean, and returns any rows still out to
    /// the pool.
    /// </summary>
    private void OnDisable()
    {
        isScrolling = false;
        isFirstVerticalMovement = true;
        //Clean created UIs
        EmptyCurrentList();
    }

    private void Update()
    {
        if (IsPopupDisplayed)
            return;

        if (needAFrame)
        {
            needAFrame = false;
            return;
        }

        // Clears the EventSystem selection every frame, so Unity's own UI navigation and submit do
        // not act on an element; this code drives navigation itself.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

        //Update player inputs;
        if (ReInput.players.Players.Count > 0)
        {
            Player player = ReInput.players.Players[0];

            if (player != null)
            {
                // Pause closes the menu. The return skips the rest of this frame's input.
                if (player.GetButtonDown(RewiredActions.Pause) && isHiding == false)
                {
                    HideUI();
                    return;
                }

                {
                    float input = player.GetAxis(RewiredActions.Vertical);

                    // Example: holding the stick down (axis -1) passes true, which moves at once
                    // to the next index in instatiatedUI. After timeToScroll seconds,
                    // ScrollEverySeconds then moves one more row every scrollOneElementByTime.
                    if (Mathf.Abs(input) > 0.3f)
                    {
                        if (isFirstVerticalMovement)
                        {
                            isFirstVerticalMovement = false;
                            ChangeSelected(input < 0);
                        }

                        elapsedScrollTime += Time.unscaledDeltaTime;

                        if (elapsedScrollTime > timeToScroll && !isScrolling)
                        {
                            isScrolling = true;
                            StartCoroutine(ScrollEverySeconds(input < 0));
                        }
                    }
                    else
                    {
                        // Releasing the stick resets the hold timer, and the coroutine exits at
                        // its next loop check.
                        elapsedScrollTime = 0;
                        isScrolling = false;
                        isFirstVerticalMovement = true;
                    }

                    // Runs every frame, not only after a move, so the view also follows selection
                    // changes made by validate, sort or tab switches.
                    ScrollUntilSelectedItemVisible();
                }
                {
                    if (player.GetButtonDown(RewiredActions.Validate))
                        OnValidateItem();
                }
                {
                    if (player.GetButtonDown(RewiredActions.Skill))
                        OnSortButton();
                }
                {
                    if (player.GetButtonDown(RewiredActions.AttackMana))
                        OpenCloseAll();
                }
            }
        }

        {
            // Tabs are read from the first spawned player's input handler rather than the Rewired
            // player used above. The return delays the arrow update to the next frame.
            if (PlayerSpawner.AtLeastOneSpawnedPlayer())
            {
                UserControllableSimple player = PlayerSpawner.GetFirstPlayer();

                if (player.inputHandler.GetInputValue(RewiredActions.UIPrevious))
                {
                    ChangeTab(false);
                    return;
                }
                else
                    if (player.inputHandler.GetInputValue(RewiredActions.UINext))
                {
                    ChangeTab(true);
                    return;
                }
            }
        }

        {
            // An arrow shows only when the content is taller than the viewport and more lies in
            // its direction. A normalized position of 1 is the top and 0 the bottom, each with a
            // 0.01 margin.
            bool needScroll = scrollRect.content.rect.height > scrollRect.viewport.rect.height;

            botArrow.SetActive(needScroll && scrollRect.verticalNormalizedPosition > 0.01f);
            topArrow.SetActive( needScroll && scrollRect.verticalNormalizedPosition < 0.99f);
        }
    }

    /// <summary>
    /// On a contract row, validate buys it if CanBuyContract allows. Otherwise it toggles the row's
    /// selected state when the contract is already bought, or plays the can't-buy feedback. On a
    /// slot row it flips the foldout.
    /// </summary>
    private void OnValidateItem()
    {
        {
            if ((SelectedUI as RenovatorContractElementUI) is RenovatorContractElementUI selectedContract)
            {
                if (selectedContract.AssociatedContract.CanBuyContract())
                {
                    OnConfirmBuy(selectedContract);
                }
                else 
                {
                    if (selectedContract.AssociatedContract.IsBuyed)
                    {
                        //Chose as available to apply
                        if (selectedContract.AssociatedRenovatorContract.IsSelected == false)
                        {
                            selectedContract.AssociatedRenovatorContract.SetSelected(true);
                            // Selecting refreshes through the slot's UpdateAssociatedContractsUI,
                            // while unselecting refreshes only this row through
                            // UpdateSelectedState.
                            selectedContract.AssociatedSlot.UpdateAssociatedContractsUI();
                            onChangeSelectedItemActions?.Execute(this);
                            HasSomethingChange = true;
                        }
                        //remove as available to apply
                        else
                        if (selectedContract.AssociatedSlot.AssociatedSlotData.canBeUnselected)
                        {
                            selectedContract.AssociatedRenovatorContract.SetSelected(false);
                            selectedContract.UpdateSelectedState();

                            onChangeSelectedItemActions?.Execute(this);
                            HasSomethingChange = true;
                        }
                    }
                    else
                    {
                        selectedContract.LaunchCantbuyAnim();
                        onCantBuyItemActions?.Execute(this);
                    }
                }
            }
            else
            if ((SelectedUI as RenovatorSlotElementUI) is RenovatorSlotElementUI selectedSlot)
            {
                onCloseOpenSlotActions?.Execute(this);
                selectedSlot.ChangeFoldoutState(!selectedSlot.FoldoutOpen);
            }
        }

    }

    /// <summary>
    /// Opens the menu on the first tab, scrolled to the top, with the game paused and menu input
    /// rules on.
    /// </summary>
    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        hideNotSelectable = false;
        onEnterMenuActions?.Execute(this);

		scrollRect.verticalNormalizedPosition = 1f;

        PauseManager.PauseGame();
        DAPauseManager.singleton.EnableMenuInputRule(true);

        isHiding = false;
        currentTabIndex = 0;

        DisplayContractsForCurrentCategory();
        UpdateTabsTitle();
        UpdateCurrency();
        //Refresh layout
        foreach (LayoutGroup c in this.gameObject.GetComponentsInChildren<LayoutGroup>())
        {
            c.enabled = false;
            c.enabled = true;
        }

        HasBuySomething = false;
        HasSomethingChange = false;
    }

    /// <summary>
    /// Reverses DisplayUI: clears the selection and rows, drops the manager's last bought contract,
    /// resumes the game, and raises the choice-change event with false only if a selection was
    /// toggled.
    /// </summary>
    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);
        SelectedUI = null;

        EmptyCurrentList();
        SingletonNoEdit<RenovatorManager>.singleton.lastBoughtContract = null;

        PauseManager.ResumeGame();
        DAPauseManager.singleton.EnableMenuInputRule(false);

        isHiding = true;

        if (HasSomethingChange)
            SingletonNoEdit<RenovatorManager>.singleton.OnRenovatorChoiceChange?.Invoke(false);

        onExitMenuActions?.Execute(this);
    }

    /// <summary>
    /// Shows the currencyType sprite and the player's count of that currency. When nothing is
    /// selected it does nothing, so the display keeps its last values.
    /// </summary>
    private void UpdateCurrency()
    {
        if (SelectedUI != null)
        {
            currencyImage.sprite = CollectibleSpritesList.Instance.collectiblesSprites[currencyType];

            currencyNumberText.SetText(PlayerData.instance.GetCollectibleCount(CollectibleCategory.ECategory.CURRENCIES, currencyType).ToString());
        }
    }

    /// <summary>
    /// Rebuilds the rows for the tab at currentTabIndex. The selection is cleared first so no
    /// released row stays highlighted, the old rows go back to the pool, then each slot row is
    /// created, followed by its visible contract rows.
    /// </summary>
    private void DisplayContractsForCurrentCategory()
    {
        SelectedUI = null;
        EmptyCurrentList();
        contracts.Clear();

        // Reads the manager's category list directly by index; ChangeTab keeps currentTabIndex
        // within its bounds.
        RenovatorManagerData.RenovatorCategoryData data = SingletonNoEdit<RenovatorManager>.singleton.RenovatorCategories[currentTabIndex];
        RenovatorSlotElementUI createdSlot = null;

        if (data != null)
        {
            foreach (RenovatorSlotData slot in data.SlotsData)
            {
                createdSlot = InstantiateUIForSlot(slot);

                foreach (var item in slot.contracts)
                {
                    var contract = item.AssociatedContract;
                    if (contract != null)
                    {
                        //We need now to create the quest because last pickables was not count in resume window
                        if (contract.ContractState != Contract.EContractState.BUYED && contract.CurrentQuest != null && contract.CurrentQuest.Data == null)
                            contract.CreateQuestForCurrentState(true);

                        // Filter, state by state: ALREADY_OWNED never gets a row. BUYED gets a row
                        // only when displayBuyedContracts is true. Any other state gets a row only
                        // when hideNotSelectable is false.
                        if(contract.ContractState != Contract.EContractState.ALREADY_OWNED)
                        {
                            if(displayBuyedContracts || contract.ContractState != Contract.EContractState.BUYED)
                            {
                                if(!hideNotSelectable || contract.ContractState == Contract.EContractState.BUYED)
                                {
                                    InstantiateUIForContract(contract, createdSlot);
                                }
                            }
                        }
                    }
                }

                // The slot's count is refreshed once all of its contract rows are added.
                createdSlot.UpdateCountDisplay();
            }
        }

        // The first contract row, not the first slot row, starts selected. With no contracts
        // nothing is selected, and ChangeSelected does nothing until a row is selected.
        if (instantiatedContractsUI.Count > 0)
        {
            SelectedUI = instantiatedContractsUI[0];
        }
    }

    /// <summary>
    /// Takes a slot row from the pool, places it last under contractsFolder, and registers it in
    /// both the slot list and the navigation list. If InitUI throws, the error is logged and the
    /// object goes back to the pool. It returns null on a throw or when the object has no
    /// RenovatorSlotElementUI.
    /// </summary>
    private RenovatorSlotElementUI InstantiateUIForSlot(RenovatorSlotData slot)
    {
        var (smObject, smPooledObject) = PoolManager.Instantiate(this.slotPrefab, contractsFolder);
        smObject.SetActive(true);
        // Scale is reset to one, and the row is moved to the end so on-screen order matches the
        // order rows enter instatiatedUI.
        smObject.transform.localScale = Vector3.one;
        smObject.transform.SetParent(contractsFolder);
        smObject.transform.SetAsLastSibling();

        var ui = smObject.GetComponent<RenovatorSlotElementUI>();
        try
        {
            if (ui)
            {
                ui.InitUI(slot);

                instantiatedSlotsUI.Add(ui);
                instatiatedUI.Add(ui);

                return ui;
            }
        }
        catch (Exception e)
        {
            e.DebugLogException();
            PoolManager.Release(smPooledObject);
        }

        return null;
    }

    /// <summary>
    /// Same pooling steps as InstantiateUIForSlot, but for a contract row. The row is also linked
    /// into slotUI.AssociatedContracts, and nothing is returned.
    /// </summary>
    private void InstantiateUIForContract(RenovatorContract contract, RenovatorSlotElementUI slotUI)
    {
        var (smObject, smPooledObject) = PoolManager.Instantiate(this.contractPrefab, contractsFolder);
        smObject.SetActive(true);
        smObject.transform.localScale = Vector3.one;
        smObject.transform.SetParent(contractsFolder);
        smObject.transform.SetAsLastSibling();

        var ui = smObject.GetComponent<RenovatorContractElementUI>();
        try
        {
            if (ui)
            {
                ui.InitUI(contract, slotUI);
                instantiatedContractsUI.Add(ui);
                instatiatedUI.Add(ui);
                slotUI.AssociatedContracts.Add(ui);
            }
        }
        catch (Exception e)
        {
            e.DebugLogException();
            PoolManager.Release(smPooledObject);
        }
    }

    /// <summary>
    /// Detaches each live row from the hierarchy and releases it to the pool, skipping destroyed
    /// entries, then clears all three lists.
    /// </summary>
    private void EmptyCurrentList()
    {
        foreach (var item in instantiatedContractsUI)
        {
            if (item != null)
            {
                item.transform.SetParent(null);
                PoolManager.Release(item.gameObject.GetComponent<PooledObject>());
            }
        }

        instantiatedContractsUI.Clear();

        foreach (var item in instantiatedSlotsUI)
        {
            if (item != null)
            {
                item.transform.SetParent(null);
                PoolManager.Release(item.gameObject.GetComponent<PooledObject>());
            }
        }

        instantiatedSlotsUI.Clear();

        instatiatedUI.Clear();
    }

    /// <summary>
    /// Moves one tab without wrapping. Example: with 3 categories at index 2, next does nothing; at
    /// index 0, previous does nothing. Only a real move rebuilds the list and fires the tab
    /// actions.
    /// </summary>
    private void ChangeTab(bool increase)
    {
        bool refresh = false;

        if (increase && currentTabIndex + 1 < SingletonNoEdit<RenovatorManager>.singleton.RenovatorCategories.Count)
        {
            refresh = true;
            currentTabIndex++;
        }
        else
        if (increase == false && currentTabIndex > 0)
        {
            refresh = true;
            currentTabIndex--;
        }

        if (refresh)
        {
            DisplayContractsForCurrentCategory();
            UpdateTabsTitle();
            onTabChangeActions?.Execute(this);
        }
    }

    /// <summary>
    /// Steps one row, then waits in real time so time scale has no effect. It loops until Update
    /// sets isScrolling to false.
    /// </summary>
    private IEnumerator ScrollEverySeconds(bool up)
    {
        while (isScrolling)
        {
            ChangeSelected(up);

            yield return new WaitForSecondsRealtime(scrollOneElementByTime);
        }
    }

    /// <summary>
    /// Searches from the current index in the given direction for the next row whose CanBeHighlight
    /// is true. Reaching either end keeps the current row. Example: rows [slotA, c1, c2] with c2
    /// selected, moving to higher indices: index 3 is past the end, so c2 stays selected and no
    /// scroll actions fire.
    /// </summary>
    private void  ChangeSelected(bool up)
    {
        if (SelectedUI != null)
        {
            int index = instatiatedUI.IndexOf(SelectedUI);
            bool founded = false;

            int selectedIndex = up ? index + 1 : index - 1;

            while (!founded)
            {
                if (selectedIndex >= instatiatedUI.Count)
                {
                    selectedIndex = instatiatedUI.Count - 1;
                    break;
                }

                if (selectedIndex < 0)
                {
                    selectedIndex = 0;
                    break;
                }

                if (instatiatedUI[selectedIndex].CanBeHighlight())
                {
                    founded = true;
                }
                else
                {
                    selectedIndex = up ? selectedIndex + 1 : selectedIndex - 1;
                }
            }

            if (!founded)
                selectedIndex = index;

            SelectedUI = instatiatedUI[selectedIndex];

            // Scroll actions fire only when the selection actually moved.
            if (index != selectedIndex)
                onScrollActions?.Execute(this);

            if ((SelectedUI as RenovatorContractElementUI) is RenovatorContractElementUI selectedContract)
            {
                validateButtonText.SetTerm(selectedContract.AssociatedContract.IsBuyed ? validateSelectItem : validateBuyItem);
            }
            else
            if ((SelectedUI as RenovatorSlotElementUI) is RenovatorSlotElementUI selectedSlot)
            {
                validateButtonText.SetTerm(validateOpenSlot);
            }
        }
    }

    /// <summary>
    /// Gets the selected row's top and bottom below the viewport top from the row's local y, its
    /// half height and the content offset. It then steps verticalNormalizedPosition by SCROLL_STEP
    /// until the row fits, stopping at 0 or 1. Example: viewport 400, row centre at -450, height
    /// 100, content y 0 gives a bottom of 500 &gt; 400, so the view scrolls down until content y is
    /// about 100.
    /// </summary>
    private void ScrollUntilSelectedItemVisible()
    {
        if (SelectedUI == null)
            return;

        RectTransform selectedRectTransform = (SelectedUI as MonoBehaviour).GetComponent<RectTransform>();

        float minY = 0;
        float maxY = scrollRect.viewport.rect.height;

        float currentMinY = Mathf.Abs(selectedRectTransform.localPosition.y) - selectedRectTransform.rect.height / 2 - scrollRect.content.localPosition.y;
        while (currentMinY < minY && scrollRect.verticalNormalizedPosition < 1)
        {
            currentMinY = Mathf.Abs(selectedRectTransform.localPosition.y) - selectedRectTransform.rect.height / 2 - scrollRect.content.localPosition.y;

            scrollRect.verticalNormalizedPosition += SCROLL_STEP;
        }

        float currentMaxY = Mathf.Abs(selectedRectTransform.localPosition.y) + selectedRectTransform.rect.height / 2 - (scrollRect.content.localPosition.y);
        while (currentMaxY > maxY && scrollRect.verticalNormalizedPosition > 0)
        {
            currentMaxY = Mathf.Abs(selectedRectTransform.localPosition.y) + selectedRectTransform.rect.height / 2 - (scrollRect.content.localPosition.y);

            scrollRect.verticalNormalizedPosition -= SCROLL_STEP;
        }

        // A loop can pass 0 or 1 by up to one step; the clamp brings the final value back into
        // range.
        scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
    }

    /// <summary>
    /// Buys straight away and records the contract as the manager's last bought. It refreshes the
    /// row, its highlight and the slot count, and updates the currency shown after the spend.
    /// </summary>
    private void OnConfirmBuy(RenovatorContractElementUI selectedContract)
    {
        needAFrame = true;

        SingletonNoEdit<RenovatorManager>.singleton.lastBoughtContract = selectedContract.AssociatedContract;

        selectedContract.AssociatedContract.BuyContract();
        selectedContract.RefreshUI();
        selectedContract.HighlightUI(true);
        selectedContract.LaunchBuyAnim();

        UpdateCurrency();
        onBuyItemActions?.Execute(this);

        HasBuySomething = true;

        selectedContract.AssociatedSlot.UpdateCountDisplay();
    }

    private void OnCancelBuy()
    {
        needAFrame = false;
    }

    /// <summary>
    /// If any slot is open, all are closed; only when none is open are all opened. Before closing,
    /// a selected contract row hands the selection to its slot row.
    /// </summary>
    private void OpenCloseAll()
    {
        bool openAll = true;

        foreach (var item in instantiatedSlotsUI)
        {
            if (item.FoldoutOpen == true)
            {
                openAll = false;
                break;
            }
        }

        if (openAll == false)
        {
            if ((SelectedUI as RenovatorContractElementUI) is RenovatorContractElementUI selectedContract)
            {
                SelectedUI = selectedContract.AssociatedSlot;
            }
        }

        foreach (var item in instantiatedSlotsUI)
        {
            item.ChangeFoldoutState(openAll);
        }

        onCloseOpenSlotActions?.Execute(this);
    }

    private void OnSortButton()
    {
        {
            if ((SelectedUI as RenovatorSlotElementUI) is RenovatorSlotElementUI selectedSlot)
            {
                RenovatorSlotData slotData = selectedSlot.AssociatedSlotData;
            }
            else
            if ((SelectedUI as RenovatorContractElementUI) is RenovatorContractElementUI selectedContract)
            {
                var renovatorContract = selectedContract.AssociatedRenovatorContract;
            }
        }

        // Flips the bought-only filter and rebuilds the tab, which resets the selection to the
        // first contract row.
        hideNotSelectable = !hideNotSelectable;
        DisplayContractsForCurrentCategory();
        onSortChangeActions?.Execute(this);
    }

    /// <summary>
    /// Shared by slot and contract rows so navigation can treat them as one list. The SelectedUI
    /// setter drives HighlightUI, and CanBeHighlight decides whether ChangeSelected may stop on a
    /// row.
    /// </summary>
    public interface IUIInfo
    {
        public void HighlightUI(bool enable);
        public bool CanBeHighlight();
    }
}
