/*
 * Drives a forge menu for the first spawned player's four weapon slots, in either a read-only mode
 * or an upgrade mode that SetUpgradeMode turns on before DisplayUI. DisplayUI calls InitUI, which
 * lays out the window for the mode, fills the ForgeWeaponUI slots from the player's
 * PlayerMeleeFightComponent and selects the normal slot. ChangeWeapon then sets CurrentWeaponUI,
 * CurrentWeaponInfo and currentUpgradesInfo, and the currency and level-up code reads them. Two
 * long-press validation widgets spend the two collectible counts: holding the first pours units
 * into the weapon's spentCurrency until the next level's cost is reached, while each validation of
 * the second spends one unit and calls the level-up directly. Update eases the progress bar every
 * frame and handles panel-switch and swap input, and HideUI reports through the close callback
 * whether a level-up happened.
 */
using Magic;
using Magic.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ForgeUI : UIModule
{
    #region Public Fields

    /// <summary>
    /// Filled by UpdateWeaponInfo from CurrentNormalWeapon; InitUI and SelectUpgradePanel select
    /// this slot, and SwapWeapon falls back to it when no slot matches.
    /// </summary>
    public ForgeWeaponUI normalWeapon;

    /// <summary>
    /// Holds CurrentAdditionalWeapon1; CanSwap refuses a swap when both this slot and manaWeapon
    /// have no WeaponInfo.
    /// </summary>
    public ForgeWeaponUI specialWeapon;

    public ForgeWeaponUI manaWeapon;

    /// <summary>
    /// Holds CurrentTrashWeapon; it is shown only in read-only mode and, unlike the other three
    /// slots, LockSelection and UnlockSelection leave it alone.
    /// </summary>
    public ForgeWeaponUI trashWeapon;

    public WeaponDetailUI weaponDetailUI;
    public TextMeshProUGUI badSoulText;
    public TextMeshProUGUI goodSoulText;
    public RectTransform weaponHolderTransform;
    public VerticalLayoutGroup weaponHolderLayout;
    /// <summary>
    /// Index 0 is used by InitReadOnlyMode and index 1 by InitUpgradeMode, so this array and the
    /// next need at least two entries each.
    /// </summary>
    public float[] weaponHolderLayoutSpace;
    public float[] weaponHolderTransformVertPos;
    /// <summary>
    /// Each GameAction array is run with this ForgeUI through Execute at its event, and a null
    /// array is skipped. ChangeWeapon runs this one only when disableSelectionAction is false.
    /// </summary>
    public GameAction[] onSelectActions;
    public GameAction[] noCurrencyActions;
    public GameAction[] onBeginFillCurrencyActions;
    public UpdatableGameActionGroup onFillUpdatableActions;
    public GameAction[] onFinishFillCurrencyActions;
    public GameAction[] onLevelUpActions;
    public GameAction[] onSwitchWeaponActions;
    public GameAction[] onChangePanelType;
    public GameAction[] onSwapWeaponActions;
    public GameAction[] onBeginGoodSoulValidationActions;
    public GameAction[] onGoodSoulValidationBackToZeroActions;
    public GameAction[] onGoodSoulValidationActions;
    public GameAction[] onReleaseGoodSoulValidationActions;
    public GameAction[] onOpenUgradeDecisionActions;
    public GameAction[] onChangeUpgradeDecisionActions;
    public GameAction[] onValidateUpgradeDecisionActions;
    public GameObject upgradePanel;

    public GameObject transformPanel;
    public GameObject changeTypePanel;
    public ForgeSwitchTypeButtonUI changeToUpgradeButton;
    public ForgeSwitchTypeButtonUI changeToTransformButton;
    public GameObject weaponDescriptioNPanel;
    public GameObject upgradeCostPanel;
    public GameObject upgradeCostButtons;
    public TextMeshProUGUI currencyText;
    public Image currencyBar;
    public CanvasGroup levelProgressBarPanel;
    
    [System.Obsolete]
    public TextMeshProUGUI detailsText;
    [System.Obsolete]
    [Magic.Helpers.I2Term] public string detailsformat;
    /// <summary>
    /// Base rate for OnAddBadSoul: each second adds badSoulfillSpeed percent of the next level's
    /// cost, times the curve below. With 5 and a cost of 200, that is 5 × 2 = 10 units per second
    /// at multiplier 1.
    /// </summary>
    public float badSoulfillSpeed = 5f;

    /// <summary>
    /// Evaluated at the seconds the bad-soul button has been validating in the current fill. The
    /// default flat curve keeps the multiplier at 1.
    /// </summary>
    public AnimationCurve badSoulfillSpeedOverTime = new AnimationCurve(new Keyframe[]
    {
        new Keyframe(0, 1), new Keyframe(1, 1)
    });

    /// <summary>
    /// Lerp rate per unscaled second used by UpdateCurrencyBar when it eases the bar. With 5 at 60
    /// fps, about 8% of the remaining gap closes each frame.
    /// </summary>
    public float badSoulFillLerp = 5f;
    public DALongPressValidationUI badSoulValidation;
    public DALongPressValidationUI goodSoulValidation;
    /// <summary>
    /// Alpha that UpdateWeaponevelInfo gives levelProgressBarPanel in read-only mode.
    /// </summary>
    public float disabledProgressBarAlpha = .8f;
    public CanvasGroup statsPanel;
    public float statsPanelChangeDuraiton = 0.2f;
    public GameObject switchInput;
    public GameObject swapWeaponUI;


    public RectTransform keywordsTransform;
    #endregion

    /// <summary>
    /// Lets the no-currency reaction fire once per press. It is cleared when an empty attempt runs
    /// noCurrencyActions and set again when either button is released.
    /// </summary>
    private bool firstEmpty = true;

    /// <summary>
    /// Upgrade table of the selected slot; the cost for the next level is read from upgrades[level
    /// + 1].
    /// </summary>
    private WeaponUpgradesList.WeaponInfo currentUpgradesInfo;

    public PauseMenu pauseMenu;

    #region Public Properties

    /// <summary>
    /// Set to Upgrade only by SetUpgradeMode and put back to ReadOnly in OnDisable, so an upgrade
    /// opening needs SetUpgradeMode before each DisplayUI.
    /// </summary>
    public DisplayMode CurrentDisplayMode { get; private set; }

    public enum DisplayMode
    {
        ReadOnly,
        Upgrade
    }

    public enum PanelType
    {
        Upgrade,
        Transform
    }
    public PanelType CurrentPanel { get; private set; }
    /// <summary>
    /// When false, Update ignores LB and RB, and SetUpgradeMode draws the other panel's button as
    /// closed.
    /// </summary>
    public bool CanChangePanelType { get; set; }
    #endregion

    #region Public Methods

    #region UIModule Functions

    
    /// <summary>
    /// The base display runs first, then InitUI rebuilds the layout and selection for the current
    /// mode.
    /// </summary>
    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        InitUI();

    }

    /// <summary>
    /// The callback runs before the base hide and is then cleared, so one SetUpgradeMode callback
    /// fires at most once. The flag it receives covers only level-ups since InitUI reset it.
    /// </summary>
    public override void HideUI(bool instant = true)
    {
        onUIClose?.Invoke(hasUpgradeOrTransform);
        onUIClose = null;
        base.HideUI(instant);


    }

    #endregion

    #region MonoBehaviour Functions
    /// <summary>
    /// Subscriptions are paired one to one with the removals in OnDisable, so the handlers are
    /// attached only while this component is enabled and are not doubled across re-enables.
    /// </summary>
    public void OnEnable()
    {
        badSoulValidation.OnValidate += OnAddBadSoul;
        badSoulValidation.OnReleaseButton += OnReleaseBadSoulButton;
        goodSoulValidation.OnValidate += OnAddGoodSoul;
        goodSoulValidation.OnReleaseButton += OnReleaseGoodSoulButton;
        goodSoulValidation.OnBeginValidation += OnBeginGoodSoulValidation;
        goodSoulValidation.OnValidationBackToZero += OnGoodSoulValidationBackToZero;
    }

    public void OnDisable()
    {
        badSoulValidation.OnValidate -= OnAddBadSoul;
        badSoulValidation.OnReleaseButton -= OnReleaseBadSoulButton;
        goodSoulValidation.OnValidate -= OnAddGoodSoul;
        goodSoulValidation.OnReleaseButton -= OnReleaseGoodSoulButton;
        goodSoulValidation.OnBeginValidation -= OnBeginGoodSoulValidation;
        goodSoulValidation.OnValidationBackToZero -= OnGoodSoulValidationBackToZero;
        // A later DisplayUI without a new SetUpgradeMode therefore opens read-only. The selection
        // locks and upgrade buttons are also released for the next opening.
        if(CurrentDisplayMode == DisplayMode.Upgrade)
            CurrentDisplayMode = DisplayMode.ReadOnly;

        UnlockSelection();
    }

    #endregion

    /// <summary>
    /// Set and display the appropriate UI
    /// </summary>
    private void InitUI()
    {
        // Clearing this lets the next ChangeWeapon call pass its same-slot check, even for the
        // slot that was selected last time.
        CurrentWeaponUI = null;
        // Reset per opening, so HideUI reports only the level-ups made during this opening.
        hasUpgradeOrTransform = false;
        if (CurrentDisplayMode == DisplayMode.ReadOnly)
        {
            InitReadOnlyMode();
        }
        else
        {
            InitUpgradeMode();
        }




        if (CurrentPanel == PanelType.Upgrade)
        {
            // The selection is made with selection actions suppressed. After
            // Time.fixedUnscaledDeltaTime, RunAfter clears and reselects the normal slot in the
            // EventSystem, and only then re-enables selection actions.
            disableSelectionAction = true;
            normalWeapon.Select();
            Magic.Helpers.MagicUtility.RunAfter(() => {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(normalWeapon.gameObject);
                disableSelectionAction = false;
            }, Time.fixedUnscaledDeltaTime);

        }
        UpdateCurrencyDisplay();
    }

    /// <summary>
    /// Read-only layout: the panel-type switch is hidden, the trash slot and swap prompt are shown,
    /// the upgrade panel is forced and layout entry 0 is applied.
    /// </summary>
    private void InitReadOnlyMode()
    {
        changeTypePanel.SetActive(false);
        trashWeapon.gameObject.SetActive(true);
        swapWeaponUI.SetActive(true);
        SelectUpgradePanel();
        weaponHolderLayout.spacing = weaponHolderLayoutSpace[0];
        weaponHolderTransform.localPosition = new Vector2(weaponHolderTransform.localPosition.x, weaponHolderTransformVertPos[0]);
        keywordsTransform.localPosition = new Vector2(-488, 23.75f);
   
    }

    /// <summary>
    /// Upgrade layout: the trash slot and swap prompt are hidden and layout entry 1 is applied. The
    /// panel was already chosen by SetUpgradeMode, so only the slots are refreshed here.
    /// </summary>
    private void InitUpgradeMode()
    {
        changeTypePanel.SetActive(true);
        trashWeapon.gameObject.SetActive(false);
        swapWeaponUI.SetActive(false);
        
        UpdateWeaponInfo();
        weaponHolderLayout.spacing = weaponHolderLayoutSpace[1];
        weaponHolderTransform.localPosition = new Vector2(weaponHolderTransform.localPosition.x, weaponHolderTransformVertPos[1]);
        keywordsTransform.localPosition = new Vector2(-488, -60);

    }

    /// <summary>
    /// Rebinds all four slots to the first player's current weapons and gives each slot a back
    /// reference to this window. With no player or no PlayerMeleeFightComponent the slots keep
    /// their previous weapons, but CurrentWeaponUI is cleared either way.
    /// </summary>
    private void UpdateWeaponInfo()
    {
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        PlayerMeleeFightComponent meleeFightComponent = null;
        

        CurrentWeaponUI = null;

        if (player && player.controller.TryGetSpecificBehavior(out meleeFightComponent)) {
            normalWeapon.ForgeMainWindow = this;
            normalWeapon.SetWeapon(meleeFightComponent.CurrentNormalWeapon, meleeFightComponent);

            specialWeapon.ForgeMainWindow = this;
            specialWeapon.SetWeapon(meleeFightComponent.CurrentAdditionalWeapon1, meleeFightComponent);

            manaWeapon.ForgeMainWindow = this;
            manaWeapon.SetWeapon(meleeFightComponent.CurrentAdditionalWeapon2, meleeFightComponent);

            trashWeapon.ForgeMainWindow = this;
            trashWeapon.SetWeapon(meleeFightComponent.CurrentTrashWeapon, meleeFightComponent);
           
        }
        
  
        

    }

    /// <summary>
    /// Swaps weapons on the player's fight component and rebuilds the slots. It then reselects the
    /// slot that now holds the previously selected weapon, matched by weaponFlag, and falls back to
    /// the normal slot.
    /// </summary>
    private void SwapWeapon()
    {
        if (!CanSwap())
            return;

        // Captured before the swap because UpdateWeaponInfo clears CurrentWeaponUI.
        Flag weaponFlag = CurrentWeaponUI.WeaponInfo.weaponFlag;

      

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

        (PlayerSpawner.GetFirstPlayer().fight as PlayerMeleeFightComponent).SwapWeapon();

        UpdateWeaponInfo();
        UpdateWeaponDetails();

        
        //Change weapons
        if (normalWeapon.WeaponInfo != null && weaponFlag == normalWeapon.WeaponInfo.weaponFlag)
        {
            this.CurrentWeaponUI = normalWeapon;
        }
        else if (specialWeapon.WeaponInfo != null && weaponFlag == specialWeapon.WeaponInfo.weaponFlag)
        {
            this.CurrentWeaponUI = specialWeapon;

        }
        else if (manaWeapon.WeaponInfo != null && weaponFlag == manaWeapon.WeaponInfo.weaponFlag)
        {
            this.CurrentWeaponUI = manaWeapon;
        }
        else if (trashWeapon.WeaponInfo != null && weaponFlag == trashWeapon.WeaponInfo.weaponFlag)
        {
            this.CurrentWeaponUI = trashWeapon;
        }
        else
        {
            this.CurrentWeaponUI = normalWeapon;
        }
       
        // The slot is set directly, not through ChangeWeapon, so onSelectActions do not run and
        // UpdateWeaponevelInfo is not called here.
        this.CurrentWeaponInfo = CurrentWeaponUI.WeaponInfo;
        currentUpgradesInfo = CurrentWeaponUI.UpgradesInfo;


        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(CurrentWeaponUI.gameObject);
        onSwapWeaponActions?.Execute(this);

    }

    /// <summary>
    /// A swap needs at least one filled special or mana slot and is refused while the player is
    /// attacking or charging an attack. The attack check is skipped when the fight component is not
    /// a PlayerMeleeFightComponent.
    /// </summary>
    private bool CanSwap()
    {
        if (specialWeapon.WeaponInfo == null && manaWeapon.WeaponInfo == null)
            return false;
        PlayerMeleeFightComponent player = (PlayerSpawner.GetFirstPlayer().fight as PlayerMeleeFightComponent);
        if (player)
        {
            if (player.IsInAtk || player.IsInChargeAtk)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Both counts are padded to three digits with D3, so 7 shows as 007, while 1234 stays 1234
    /// instead of being cut.
    /// </summary>
    public void UpdateCurrencyDisplay()
    {
        badSoulText.SetText(PlayerData.instance.GetCollectibleCount(0, 0).ToString("D3"));
        goodSoulText.SetText(PlayerData.instance.GetCollectibleCount(0, 1).ToString("D3"));

    }

    System.Action<bool> onUIClose;

    public bool hasUpgradeOrTransform = false;
    /// <summary>
    /// Call before DisplayUI. It switches to upgrade mode, stores the close callback and opens the
    /// requested panel; the other panel's button is drawn closed when otherMenuAvailable is false.
    /// </summary>
    public void SetUpgradeMode(PanelType menuType, bool otherMenuAvailable, System.Action<bool> closeMenuCallback)
    {
        CurrentDisplayMode = DisplayMode.Upgrade;
        onUIClose = closeMenuCallback;
        CanChangePanelType = otherMenuAvailable;
        switch (menuType)
        {
            case PanelType.Upgrade:
                changeToUpgradeButton.SetAsClosed(false);
                changeToTransformButton.SetAsClosed(!CanChangePanelType);
                SelectUpgradePanel();
                break;
            case PanelType.Transform:
                changeToTransformButton.SetAsClosed(false);
                changeToUpgradeButton.SetAsClosed(!CanChangePanelType);
                SelectTransFormPanel();
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Locks the three equipped slots and disables both validation buttons. UnlockSelection below
    /// reverses exactly these steps.
    /// </summary>
    public void LockSelection()
    {
        normalWeapon.SelectionLock = true;
        specialWeapon.SelectionLock = true;
        manaWeapon.SelectionLock = true;
        LockUpgradeButton(true);
    }

    public void UnlockSelection()
    {
        normalWeapon.SelectionLock = false;
        specialWeapon.SelectionLock = false;
        manaWeapon.SelectionLock = false;
        LockUpgradeButton(false);
    }
       

    /// <summary>
    /// The bar is eased every frame, even while the pause menu disables input; only the input
    /// handling is skipped then.
    /// </summary>
    public void Update()
    {
        UpdateCurrencyBar(false);

        if (pauseMenu.DisableInput)
            return;

        if (PlayerSpawner.AtLeastOneSpawnedPlayer())
        {
            UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
            if (player && CurrentDisplayMode != DisplayMode.ReadOnly && CanChangePanelType)
            {

                // Either shoulder button toggles the panel, because ChangePanelType flips between
                // the two. This is checked only outside read-only mode.
                if (player.inputHandler.GetInputValue(InputID.RB, checkDisabled: DisabledType.None) ||
                    player.inputHandler.GetInputValue(InputID.LB, checkDisabled: DisabledType.None))
                {
                    ChangePanelType();
                }
            }
            // Swapping is offered only on the read-only upgrade panel while the game is paused,
            // and it is read from the first Rewired player's button-down.
            if (CurrentDisplayMode == DisplayMode.ReadOnly && PauseManager.IsPaused && CurrentPanel == PanelType.Upgrade && Rewired.ReInput.players.Players.Count > 0
                && Rewired.ReInput.players.Players[0].GetButtonDown(RewiredActions.UIYmenu))
            {
                SwapWeapon();
            }

        }
    }

    public void ChangePanelType()
    {
        if (CurrentPanel == PanelType.Upgrade)
        {
            SelectTransFormPanel();
        }
        else if (CurrentPanel == PanelType.Transform)
        {
            SelectUpgradePanel();
        }
        onChangePanelType?.Execute(this);
    }

    /// <summary>
    /// Unlike SelectUpgradePanel, this neither refreshes the slots nor moves the EventSystem
    /// selection.
    /// </summary>
    public void SelectTransFormPanel()
    {
        CurrentPanel = PanelType.Transform;
        transformPanel.SetActive(true);
        upgradePanel.SetActive(false);
        changeToTransformButton.SetAsSelected(true);
        changeToUpgradeButton.SetAsSelected(false);
    }

    /// <summary>
    /// Refreshes the slots, shows the swap prompt only when CanSwap allows it and reselects the
    /// normal slot without firing selection actions. Clearing the selection first forces a fresh
    /// selection even if the normal slot was already selected.
    /// </summary>
    public void SelectUpgradePanel()
    {
        UpdateWeaponInfo();
        CurrentPanel = PanelType.Upgrade;
        transformPanel.SetActive(false);
        upgradePanel.SetActive(true);
        switchInput.SetActive(CanSwap());
        changeToTransformButton.SetAsSelected(false);
        changeToUpgradeButton.SetAsSelected(true);
        
        disableSelectionAction = true;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(normalWeapon.gameObject);
        disableSelectionAction = false;
    }


    /// <summary>
    /// Adds 1000 to the count shown in badSoulText and 10 to the count shown in goodSoulText.
    /// </summary>
    public void DebugAddCurrency()
    {
        PlayerData.instance.IncrementCollectibleCount(0, 0, 1000);
        PlayerData.instance.IncrementCollectibleCount(0, 1, 10);
    }

    /// <summary>
    /// Shows progress as spentCurrency over the next upgrade's cost rounded to an integer: 50 spent
    /// of 200 gives a fill of 0.25 and the text 50/200. Nothing is updated when no weapon is
    /// selected or the weapon is at max level.
    /// </summary>
    private void UpdateCurrencyBar(bool instant = false)
    {
        if (CurrentWeaponInfo == null || CurrentWeaponInfo.weaponFlag == null)
            return;

        if (!SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel(CurrentWeaponInfo))
        {
            
            if (PlayerSpawner.AtLeastOneSpawnedPlayer())
            {
                UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
                float totalCost = Mathf.RoundToInt(currentUpgradesInfo.upgrades[CurrentWeaponInfo.level + 1].
                                        costHandle.GetValue(player.controller));

                float fillAmount = (CurrentWeaponInfo.spentCurrency / totalCost);
                if (!instant)
                    currencyBar.fillAmount = Mathf.Lerp(currencyBar.fillAmount, fillAmount, badSoulFillLerp * Time.unscaledDeltaTime);
                else
                    currencyBar.fillAmount = fillAmount;
                currencyText.SetText(string.Format("{0}/{1}", CurrentWeaponInfo.spentCurrency, totalCost));                                  
            }
            else
            {
                Magic.Helpers.MagicDebug.DebugLogError("Cannot UpdateCurrencyBar in ForgeUI because there is no player ", null);
            }
        }
    }

    #region BadSoulValidation
    /// <summary>
    /// Seconds of the current fill; zero marks the start of a fill, which is when OnAddBadSoul runs
    /// onBeginFillCurrencyActions.
    /// </summary>
    float fillingBadSoulTimer = 0;

    /// <summary>
    /// Fractional amount carried between frames; only whole units are spent and the remainder
    /// carries over.
    /// </summary>
    float badSoulToAdd = 0;
    /// <summary>
    /// Accumulates an amount proportional to the next level's cost, then spends whole units clamped
    /// to the owned count and the remaining cost. With cost 200, spent 190, owned 30 and 12.4
    /// accumulated, 12 is clamped to 10 and spent, which reaches 200, levels up and resets the
    /// accumulator.
    /// </summary>
    private void OnAddBadSoul()
    {
        int badSoulCount = PlayerData.instance.GetCollectibleCount(0, 0);
        if (fillingBadSoulTimer == 0 && badSoulCount > 0)
        {
            onBeginFillCurrencyActions?.Execute(this);
        }
        fillingBadSoulTimer += Time.unscaledDeltaTime;
        float fillSpeedMultiplier = badSoulfillSpeedOverTime.Evaluate(fillingBadSoulTimer);
        if (PlayerSpawner.AtLeastOneSpawnedPlayer())
        {
            UserControllableSimple player = PlayerSpawner.GetFirstPlayer();

            float totalCost = Mathf.RoundToInt(currentUpgradesInfo.upgrades[CurrentWeaponInfo.level + 1].
                                    costHandle.GetValue(player.controller));

            badSoulToAdd += Time.unscaledDeltaTime * badSoulfillSpeed * (totalCost / 100) * fillSpeedMultiplier;
            // Spending waits until strictly more than one unit has built up.
            if (badSoulToAdd > 1)
            {

                int intToAdd = (int)badSoulToAdd;

                //Prevent from using more currency then owned
                intToAdd = Mathf.Clamp(intToAdd, 0, badSoulCount);

                //Prevent from adding too much
                intToAdd = Mathf.Clamp(intToAdd, 0, (int)totalCost - CurrentWeaponInfo.spentCurrency);

                if (intToAdd != 0)
                {//Spend currency
                    badSoulToAdd -= (intToAdd);
                    CurrentWeaponInfo.spentCurrency += intToAdd;

                    PlayerData.instance.SpendCollectible(0, 0, intToAdd);
                    UpdateCurrencyDisplay();

                    //Bar full -> Level up weapon
                    if (CurrentWeaponInfo.spentCurrency == totalCost)
                    {
                        onFinishFillCurrencyActions?.Execute(this);
                        UnlockUpgrade();
                        badSoulToAdd = 0;
                        fillingBadSoulTimer = 0;
                    }
                }
                else if (firstEmpty)
                {
                    firstEmpty = false;
                    badSoulToAdd = 0;
                    fillingBadSoulTimer = 0;

                    noCurrencyActions?.Execute(this);
                    onFinishFillCurrencyActions?.Execute(this);
                }
            }
        }
        else
        {
            Magic.Helpers.MagicDebug.DebugLogError("Cannot OnAddBadSoul in ForgeUI because there is no player ", null);
        }


    }

    /// <summary>
    /// Ends a fill: the timer and accumulator reset, so the next hold starts again from the curve's
    /// start, and the no-currency reaction is re-armed.
    /// </summary>
    private void OnReleaseBadSoulButton()
    {
        onFinishFillCurrencyActions?.Execute(this);
        fillingBadSoulTimer = 0;
        firstEmpty = true;
        badSoulToAdd = 0;
    }
    #endregion

    #region GoodSoulValidation
   
    /// <summary>
    /// Each validation spends one unit of the second count and calls the level-up directly,
    /// regardless of spentCurrency, which UpgradeLevel then resets.
    /// </summary>
    public void OnAddGoodSoul()
    {
        if (PlayerData.instance.GetCollectibleCount(0, 1) > 0)
        {

            PlayerData.instance.SpendCollectible(0, 1, 1);
            UpdateCurrencyDisplay();

            onGoodSoulValidationActions?.Execute(this);
            UnlockUpgrade();
         
            

        }
        else if (firstEmpty)
        {
            firstEmpty = false;
            noCurrencyActions?.Execute(this);
        }

    }

    public void OnReleaseGoodSoulButton()
    {
        firstEmpty = true;
        onReleaseGoodSoulValidationActions?.Execute(this);

    }

    public void OnBeginGoodSoulValidation()
    {
        onBeginGoodSoulValidationActions?.Execute(this);
    }

    public void OnGoodSoulValidationBackToZero()
    {
        onGoodSoulValidationBackToZeroActions?.Execute(this);
    }
    #endregion

    private void UnlockUpgrade()
    {
        UpgradeLevel();
    }

    /// <summary>
    /// Upgrades from the current level to the next, clears the spent amount and refreshes both this
    /// window and the slot. It also marks the opening as having an upgrade for HideUI.
    /// </summary>
    private void UpgradeLevel()
    {
        if (CurrentWeaponInfo.level < currentUpgradesInfo.upgrades.Length)
        {
            currentUpgradesInfo.UpgradeWeapon(CurrentWeaponInfo.level, CurrentWeaponInfo.level + 1);
            CurrentWeaponInfo.spentCurrency = 0;
            CurrentWeaponInfo.level++;
            UpdateWeaponevelInfo(true);
            CurrentWeaponUI.UpdateWeaponevelInfo(true);
            badSoulValidation.ReinitTimer(0.7f);
            goodSoulValidation.ReinitTimer(0.7f);
            CurrentWeaponUI.globalAnimator.Play("Upgrade");
            onLevelUpActions?.Execute(this);
            hasUpgradeOrTransform = true;
        }
    }

    /// <summary>
    /// At the last level, when level is at least upgrades.Length - 1 (level 4 of 5 entries), the
    /// cost panel is hidden and both buttons are locked. Otherwise the cost panel and buttons show
    /// only in upgrade mode, and the bar is dimmed in read-only mode.
    /// </summary>
    public void UpdateWeaponevelInfo(bool upgradeLevel = false)
    {
        UpdateWeaponDetails();
        weaponDescriptioNPanel.SetActive(CurrentDisplayMode == DisplayMode.ReadOnly);
        if (CurrentWeaponInfo.level >= currentUpgradesInfo.upgrades.Length - 1)
        {
            upgradeCostPanel.SetActive(false);
            LockUpgradeButton(true);
        }
        else
        {
            upgradeCostPanel.SetActive(!CurrentDisplayMode.Equals(DisplayMode.ReadOnly));
            upgradeCostButtons.SetActive(!CurrentDisplayMode.Equals(DisplayMode.ReadOnly));

            if (CurrentDisplayMode == DisplayMode.ReadOnly)
            {
                levelProgressBarPanel.alpha = disabledProgressBarAlpha;
            }
            else
            {
                levelProgressBarPanel.alpha = 1;
                
            }
            
            LockUpgradeButton(false);
        }
    }

    public void LockUpgradeButton(bool lockButton)
    {
        badSoulValidation.Disable = lockButton;
        goodSoulValidation.Disable = lockButton;
    }

    /// <summary>
    /// Set around selections made by code, so ChangeWeapon skips onSelectActions.
    /// </summary>
    private bool disableSelectionAction = false;

    #region CurrentWeaponProperty
    
    /// <summary>
    /// Set by ChangeWeapon and SwapWeapon, and cleared by InitUI and UpdateWeaponInfo.
    /// </summary>
    public ForgeWeaponUI CurrentWeaponUI { get; private set; } = null;
    public PlayerMeleeFightComponent.WeaponInfo CurrentWeaponInfo { get; private set; } = null;


    #endregion
    #region ChangeWeapon
    /// <summary>
    /// Runs when a slot becomes selected; a repeat selection of the same slot is ignored. It copies
    /// the slot's weapon and upgrade info, refreshes the details and snaps the bar with no easing.
    /// </summary>
    public void ChangeWeapon(ForgeWeaponUI weaponUI)
    {
        if (CurrentWeaponUI == weaponUI)
            return;
        CurrentWeaponUI = weaponUI;
        CurrentWeaponUI = weaponUI;
        CurrentWeaponInfo = CurrentWeaponUI.WeaponInfo;
        currentUpgradesInfo = CurrentWeaponUI.UpgradesInfo;

        // While this window is inactive, the stats panel is made fully visible directly.
        if (!gameObject.activeInHierarchy)
        {
            statsPanel.alpha = 1;
        }
        
        if (!disableSelectionAction)
        {
            onSelectActions?.Execute(this);
        }

        UpdateWeaponevelInfo();
        UpdateCurrencyBar(true);

    }

    private UnityEngine.Coroutine changeWeaponFade;

    

    /// <summary>
    /// Resets the keyword panels, then fills the detail view for the selected weapon.
    /// ForgeSettings' transform upgrade is passed only for the normal weapon, and the keywords are
    /// redisplayed even when no player exists.
    /// </summary>
    private void UpdateWeaponDetails()
    {
        weaponDetailUI.keywordsUI.HideUI(true);
        weaponDetailUI.keywordsUI.ReinitPanels();
        PlayerMeleeFightComponent player = PlayerSpawner.AtLeastOneSpawnedPlayer() ?  PlayerSpawner.GetFirstPlayer().controller.
            GetComponentInChildren<PlayerMeleeFightComponent>() : null;

        if (player)
        {
            WeaponUpgradesList.UpgradeInfo upgradeInfo = null;
            if (CurrentWeaponInfo == player.CurrentNormalWeapon)
                upgradeInfo = SingletonScriptableObject<ForgeSettings>.Instance.GetCurrentTransformUpgrade();

            weaponDetailUI.DisplayWeapon(player, CurrentWeaponInfo.weaponFlag, currentUpgradesInfo, 
                                            CurrentWeaponInfo.level, !IsReadOnlyMode, !IsReadOnlyMode, true, upgradeInfo);
        }
        weaponDetailUI.keywordsUI.DisplayUI(false);

    }

    public bool IsReadOnlyMode => (CurrentDisplayMode == DisplayMode.ReadOnly);
    
    #endregion
    DAInputHandler inputHandler;

    #endregion
}
