/*
 * Runs a weapon-recycling menu with three slots: two additional weapons and one trash weapon, each
 * shown by a WeaponRecycleUI that points back to this menu. DisplayUI looks up the pause menu, the
 * currency HUD and the first player's fight and UI behaviors. RefreshUI then rebuilds the slots,
 * picks a default selection and rewires left/right navigation. SetInteractMode switches whether
 * the player can pick a slot, and the cancel button or HideUI switches it back off. RecycleWeapon
 * has the fight component take the selected weapon, pays out crystals, plays an effect and blocks
 * input until the slot's animation ends and OnAnimFinished restores interaction.
 */
using I2.Loc;
using Magic;
using Magic.UI;
using Magic.UI.PauseMenu;
using MagicUI.Components;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecycleMenuUI : UIModule
{
    /// <summary>
    /// Pairs a collectible type with the spawn action that pays out crystals of that type;
    /// GetRecycleParam finds the entry by matching collectibleType.
    /// </summary>
    [System.Serializable]
    public class RecycleParams
    {
        [Collectible]
        public int collectibleType;
        public SpawnSoulsAction onRecycleSpawnAction;
    }

    public WeaponRecycleUI additional1weaponRecycle;
    public WeaponRecycleUI additional2weaponRecycle;
    public WeaponRecycleUI trashWeaponRecycle;

    public bool displayWeaponLevels = true;

    public List<RecycleParams> recycleParams = new List<RecycleParams>();

    public List<GameAction> onDisplayMenu = new List<GameAction>();
    public List<GameAction> onHideMenu = new List<GameAction>();

    public List<GameAction> onInteractModeSetToTrue = new List<GameAction>();
    public List<GameAction> onInteractModeSetToFalse = new List<GameAction>();

    public List<GameAction> onSwitchSelection = new List<GameAction>();
    public List<GameAction> onChooseRecycleWeapon = new List<GameAction>();
    public List<GameAction> onRecycleWeaponAfterAnim = new List<GameAction>();

    public TMPro.TextMeshProUGUI noWeaponText;
    public GameObject cancelInputPart;

    public WeaponRecycleUI CurrentSelectedWeaponUI { get; private set; } = null;
    public bool InputEnabled { get; private set; } = false;

    public RecycleNPC RecycleNPC { get; set; }

    public SpawnFxAction onRecycleCapeAction;
    public SpawnFxAction onRecycleSpellAction;

    private PlayerMeleeFightComponent fightComp;
    private PlayerUIBehavior playerUI;
    private DeathApprenticeCurrencyUI currencyUI;
    private PauseMenu pauseMenu;

    /// <summary>
    /// InputEnabled is set before RefreshUI, so the refresh auto-selects a slot only when entering
    /// interact mode. Leaving it also re-enables the NPC's input listener and clears the selection.
    /// Passing dispatchActions as false skips only the enter and exit action lists.
    /// </summary>
    public void SetInteractMode(bool interact, bool dispatchActions=true)
	{
        InputEnabled = interact;
        RefreshUI();

        if (interact)
        {
            cancelInputPart.SetActive(true);
            if (dispatchActions)
                onInteractModeSetToTrue?.Execute(this);
        }
        else
        {
            RecycleNPC.EnableInputListener();
            cancelInputPart.SetActive(false);
            ChangeSelectedUI(null);
            if (dispatchActions)
                onInteractModeSetToFalse?.Execute(this);
        }
        // Pause menu input is disabled for exactly as long as the player is choosing a slot and
        // enabled again on exit.
        pauseMenu.DisableInput = interact;
    }

    public override void Awake()
	{
		base.Awake();
        additional1weaponRecycle.RecycleMenu = this;
        additional2weaponRecycle.RecycleMenu = this;
        trashWeaponRecycle.RecycleMenu = this;

        noWeaponText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing when the slot is already selected. With setObj, the EventSystem selection is
    /// cleared and then set to the new slot's object, but only while input is enabled; otherwise it
    /// stays null. onSwitchSelection fires only for a non-null selection, so clearing the selection
    /// is silent.
    /// </summary>
    public void ChangeSelectedUI(WeaponRecycleUI selectedUI, bool setObj=true)
    {
        if (selectedUI != CurrentSelectedWeaponUI)
        {
            if (setObj)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            CurrentSelectedWeaponUI = selectedUI;

            if (setObj)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(InputEnabled ? CurrentSelectedWeaponUI?.gameObject : null);

            if (CurrentSelectedWeaponUI != null)
                onSwitchSelection?.Execute(this);

        }
    }

    /// <summary>
    /// Returns with no effect if nothing is selected or the fight component refuses the recycle.
    /// After that, the crystal type and amount come from ForgeSettings, using the flag and level of
    /// LastRecycledWeapon and the rarity looked up for that flag. The cape effect plays when the
    /// weapon's category equals the fight component's special-attack category, and the spell effect
    /// plays otherwise.
    /// </summary>
    public void RecycleWeapon()
    {
        if (CurrentSelectedWeaponUI == null)
            return;

        if (!fightComp.RecycleWeapon(CurrentSelectedWeaponUI.WeaponInfo))
            return;

        int crystalsType;
        int crystalsAmount;

        int rarity = (int)ForgeSettings.Instance.currentUpgradeList.GetWeaponInfo(fightComp.LastRecycledWeapon.weaponFlag).rarity;
        (crystalsType, crystalsAmount) = ForgeSettings.Instance.weaponRecyclePrices.GetCurrencyTypeAndPriceForWeapon(fightComp.LastRecycledWeapon.weaponFlag, fightComp.LastRecycledWeapon.level, rarity);

        // Creates crystals chosen.
        GetRecycleParam(crystalsType).onRecycleSpawnAction.ActionWithSpecificValue(RecycleNPC, crystalsAmount);

        (fightComp.LastRecycledWeapon.weaponFlag.GetCategory == fightComp.specialAttackCategory ? onRecycleCapeAction : onRecycleSpellAction).Action(RecycleNPC);
        // The handler is attached before the animation starts so its end is not missed; with
        // InputEnabled false, Update ignores the cancel button until then.
        CurrentSelectedWeaponUI.OnAnimEnd += OnAnimFinished;
        CurrentSelectedWeaponUI.LaunchRecycledAnim();
        InputEnabled = false;
        currencyUI.UpdateCurrencyValue(false);
        onChooseRecycleWeapon?.Execute(this);
    }

	/// <summary>
	/// Dependencies are looked up again each time the menu is shown, before RefreshUI reads them;
	/// fightComp and playerUI are only filled when a first player exists.
	/// </summary>
	public override void DisplayUI(bool instant = true)
	{
		base.DisplayUI(instant);

        pauseMenu = SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior(out fightComp);
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior(out playerUI);
        currencyUI = SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule("HUD_Currency") as DeathApprenticeCurrencyUI;

        RefreshUI();

        cancelInputPart.SetActive(InputEnabled);

        onDisplayMenu?.Execute(this);
    }

    /// <summary>
    /// Each slot is re-initialised from the fight component's current weapons. The no-weapon text
    /// appears only when both additional slots use the EMPTY behavior and both weapons are null.
    /// The default selection is the first occupied slot in the order weapon 1, weapon 2, trash.
    /// ForceUpdateCanvases makes the layout rebuild immediately.
    /// </summary>
    private void RefreshUI()
    {
        additional1weaponRecycle.InitUI(fightComp, fightComp?.CurrentAdditionalWeapon1);
        additional2weaponRecycle.InitUI(fightComp, fightComp?.CurrentAdditionalWeapon2);
        if (additional1weaponRecycle.behaviorOnEmpty == WeaponRecycleUI.EBehaviorOnEmpty.EMPTY && additional2weaponRecycle.behaviorOnEmpty == WeaponRecycleUI.EBehaviorOnEmpty.EMPTY)
            noWeaponText.gameObject.SetActive(fightComp.CurrentAdditionalWeapon1==null && fightComp.CurrentAdditionalWeapon2==null);
        else
            noWeaponText.gameObject.SetActive(false);
        trashWeaponRecycle.InitUI(fightComp, fightComp?.CurrentTrashWeapon);

        if (!InputEnabled)
            ChangeSelectedUI(null);
        else if (fightComp.CurrentAdditionalWeapon1 != null)
            ChangeSelectedUI(additional1weaponRecycle);
        else if (fightComp.CurrentAdditionalWeapon2 != null)
            ChangeSelectedUI(additional2weaponRecycle);
        else if (fightComp.CurrentTrashWeapon != null)
            ChangeSelectedUI(trashWeaponRecycle);

        RefreshNavigation();

        Canvas.ForceUpdateCanvases();

    }

    /// <summary>
    /// Navigation is a struct, so the copies are edited and then assigned back; without the
    /// assignments the buttons keep their old links. If weapon 2 exists, moving right from slot 1
    /// and left from trash lands on slot 2. Otherwise those moves skip slot 2 and link slot 1 and
    /// trash directly. nav2 is written back unchanged.
    /// </summary>
    public void RefreshNavigation()
    {
        Navigation nav1 = additional1weaponRecycle.button.navigation;
        Navigation nav2 = additional2weaponRecycle.button.navigation;
        Navigation navTrash = trashWeaponRecycle.button.navigation;

        if (additional2weaponRecycle.WeaponInfo != null)
        {
            nav1.selectOnRight = additional2weaponRecycle.button;
            navTrash.selectOnLeft = additional2weaponRecycle.button;
        }
        else
        {
            nav1.selectOnRight = trashWeaponRecycle.button;
            navTrash.selectOnLeft = additional1weaponRecycle.button;
        }
        additional1weaponRecycle.button.navigation = nav1;
        additional2weaponRecycle.button.navigation = nav2;
        trashWeaponRecycle.button.navigation = navTrash;
    }

	/// <summary>
	/// If the menu is still interacting when hidden, the cancel path runs first, restoring the NPC
	/// listener, pause input and menu input rule before the state is reset.
	/// </summary>
	public override void HideUI(bool instant = true)
	{
		base.HideUI(instant);
        if (InputEnabled)
			OnCancelButtonPress();

		InputEnabled = false;
        CurrentSelectedWeaponUI = null;

        onHideMenu?.Execute(this);
    }

    /// <summary>
    /// Polls player 0's PARTNER_SPECIAL button every frame as the cancel input, but only while
    /// input is enabled.
    /// </summary>
    void Update()
    {
        if (!InputEnabled)
            return;

        if (ReInput.players.GetPlayer(0).GetButtonDown((int)ControllerBindings.PARTNER_SPECIAL))
            OnCancelButtonPress();
    }

    /// <summary>
    /// Besides leaving interact mode, this turns the pause manager's menu input rule off.
    /// </summary>
    public void OnCancelButtonPress()
	{
        SetInteractMode(false);
        DAPauseManager.singleton.EnableMenuInputRule(false);
    }

    /// <summary>
    /// Unsubscribing makes the handler run once per recycle. Interact mode is re-entered without
    /// onInteractModeSetToTrue, and its RefreshUI rebuilds the slots from the current weapons and
    /// selects the first occupied one.
    /// </summary>
    void OnAnimFinished()
    {
        CurrentSelectedWeaponUI.OnAnimEnd -= OnAnimFinished;
        SetInteractMode(true, false);
        onRecycleWeaponAfterAnim?.Execute(this);
    }

    /// <summary>
    /// A linear search that returns the first entry whose collectibleType matches, or null when
    /// none matches.
    /// </summary>
    private RecycleParams GetRecycleParam(int collectible)
    {
        foreach (RecycleParams recycleParam in recycleParams)
            if (recycleParam.collectibleType == collectible)
                return recycleParam;

        return null;
    }
}
