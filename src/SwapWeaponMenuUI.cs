/*
 * Runs a pausing menu where the player decides what to do with a newly offered weapon: replace
 * additional slot 1, replace slot 2, or send it to the trash slot (index 3). Setup must be called
 * before DisplayUI, because DisplayUI, SetStartPos and both direction handlers read
 * fightComponent. Update polls player 0 each frame. Vertical input steps the selection through
 * UpDirection and DownDirection with a cooldown, and the new-weapon card slides toward
 * targetPosition. TakeWeapon or Cancel then closes the menu and reports the outcome through
 * OnSwapWeapon. When canSwitchWeapon is false, the selection stays on the trash slot.
 */
using Magic.Helpers;
using Magic.UI;
using Rewired;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwapWeaponMenuUI : UIModule
{
    public WeaponInfoUI weaponAdditional1;
    public WeaponInfoUI weaponAdditional2;
    public SwapWeaponTrashUI currentTrashWeaponUI;
    public SwapWeaponTrashUI newTrashWeaponUI;
    public WeaponInfoUI newWeapon;

    public I2.Loc.Localize switchButtonText;

    public Sprite trashSprite;

    [I2Term]
    public string weaponTitleTerm;
    [I2Term]
    public string weaponDescTerm;
    [I2Term]
    public string switchTerm;
    [I2Term]
    public string stockTerm;

    public Transform weaponSlot1;
    public Transform weaponSlot2;
    public Transform weaponSlotTrash;
    public Transform initialNewWeaponPosition;

    public Color basicColor = Color.white;
    public Color positiveColor = Color.green;
    public Color negativeColor = Color.red;

    public float timingInput = 0.2f;
    public float moveSpeed = 1f;
    public float scaleSpeed = 1f;

    /// <summary>
    /// Selection index: 1 and 2 are the additional weapon slots and 3 is the trash slot. It stays
    /// -1 until SetStartPos runs, and Update refuses to validate while it is -1.
    /// </summary>
    int indexWeapon = -1;

    public GameAction[] onOpen;
    public GameAction[] onSwitch;
    public GameAction[] onValidate;
    public GameAction[] onCancel;
    public GameAction[] onTrash;

    public GameObject UIGameObject;

    public GameObject moveArrow;
    public GameObject moveArrowUp;
    public GameObject moveArrowDown;

    public Transform moveArrowUpPos1;
    public Transform moveArrowUpPos2;

    public Transform moveArrowDownPos1;
    public Transform moveArrowDownPos2;

    public GameObject validateButton;

    public GameObject arrowWeapon1;
    public GameObject arrowWeapon2;
    public GameObject arrowWeapon3;

    PauseMenu pauseMenu;

    /// <summary>
    /// The first bool is true from TakeWeapon and false from Cancel, and the second bool is false
    /// at every call here. The WeaponInfo is the replaced weapon (null when trashed), or the
    /// offered weapon on cancel.
    /// </summary>
    public Action<bool, bool, PlayerMeleeFightComponent.WeaponInfo> OnSwapWeapon;

    public PlayerMeleeFightComponent.WeaponInfo CurrentNewWeaponInfo { get; private set; }
    public PlayerMeleeFightComponent.WeaponInfo PreviousWeapon { get; private set; }

    PlayerMeleeFightComponent fightComponent;

    public PauseMenu MyPauseMenu
    {
        get
        {
            // The module is looked up by name only while the cached reference is null.
            if(pauseMenu == null)
            {
                pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
            }

            return pauseMenu;
        }
    }

    Vector3 targetPosition;

    /// <summary>
    /// Seconds left before another vertical step is accepted. It counts down with unscaled time, so
    /// it keeps running while PauseGame is in effect.
    /// </summary>
    float currentInputCd = 0f;

    private bool InputEnabled { get; set; }

    WeaponInfoUI.WeaponInfoComparison weaponCompaInfo;

    public override void Start()
    {
        base.Start();
        UIGameObject.SetActive(false);
    }

    private void UpdateMoveArrows()
    {
        moveArrowUp.SetActive(false);
        moveArrowDown.SetActive(false);

        bool canSwitch = fightComponent.canSwitchWeapon.GetValue(fightComponent.controller);

        // The up arrow is hidden on slot 1 and the down arrow on the trash slot, and both are
        // hidden when switching is not allowed.
        moveArrowUp.SetActive(indexWeapon != 1 && canSwitch);
        moveArrowDown.SetActive(indexWeapon != 3 && canSwitch);

        // Each arrow is moved to the anchor matching the current row. For example, at index 2 both
        // arrows are shown, at DownPos1 and UpPos1.
        if(indexWeapon == 1)
        {
            moveArrowDown.transform.position = moveArrowDownPos2.position;
        }
        else if(indexWeapon == 2)
        {
            moveArrowDown.transform.position = moveArrowDownPos1.position;
            moveArrowUp.transform.position = moveArrowUpPos1.position;
        }
        else if(indexWeapon == 3)
        {
            moveArrowUp.transform.position = moveArrowUpPos2.position;
        }
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        // The game is paused and menu input rules are enabled. The pause menu's input stays
        // disabled until HideUI clears it.
        PauseManager.PauseGame();
        DAPauseManager.singleton.EnableMenuInputRule(true);
        MyPauseMenu.DisableInput = true;

        UIGameObject.SetActive(true);

        validateButton.SetActive(true);

        DisplayArrows();

        UpdateMoveArrows();

        bool canSwitch = fightComponent.canSwitchWeapon.GetValue(fightComponent.controller);
        // Only one card is visible: the weapon card when switching is allowed, otherwise the trash
        // card. This matches the slot that SetStartPos picks next.
        newWeapon.gameObject.SetActive(canSwitch);
        newTrashWeaponUI.gameObject.SetActive(!canSwitch);

        SetStartPos();

        UpdateButtonText();

        onOpen?.Execute(this);

        currentInputCd = 0f;

        // Input is turned on two unscaled frames later, so the press that opened the menu is not
        // read as validate or cancel.
        InputEnabled = false;
        MagicUtility.RunAfter(() => { InputEnabled = true; }, Time.unscaledDeltaTime * 2f);
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);

        MyPauseMenu.DisableInput = false;

        // Reverses the pause, the input rule and the pause-menu lock set in DisplayUI.
        PauseManager.ResumeGame();
        DAPauseManager.singleton.EnableMenuInputRule(false);
        UIGameObject.SetActive(false);
    }

    public void Setup(PlayerMeleeFightComponent fight, PlayerMeleeFightComponent.WeaponInfo newWeaponInfo)
    {
        fightComponent = fight;

        // Colors become "#RRGGBB" strings for the comparison text; Color.green, for example, gives
        // "#00FF00".
        string htmlBasic = "#" + ColorUtility.ToHtmlStringRGB(basicColor);

        weaponCompaInfo = new WeaponInfoUI.WeaponInfoComparison();
        weaponCompaInfo.neutralColor = htmlBasic;
        weaponCompaInfo.positiveColor = "#" + ColorUtility.ToHtmlStringRGB(positiveColor);
        weaponCompaInfo.negativeColor = "#" + ColorUtility.ToHtmlStringRGB(negativeColor);

        // The same weaponCompaInfo is passed by ref to all three DisplayWith calls, new weapon
        // first. The final argument is true only for the offered weapon.
        newWeapon.DisplayWith(fight, newWeaponInfo.weaponFlag, newWeaponInfo.level, ref weaponCompaInfo, false, 0f, true);
        CurrentNewWeaponInfo = newWeaponInfo;

        weaponAdditional1.DisplayWith(fight, fight.CurrentAdditionalWeapon1.weaponFlag, fight.CurrentAdditionalWeapon1.level, ref weaponCompaInfo, false, 0f, false);
        weaponAdditional2.DisplayWith(fight, fight.CurrentAdditionalWeapon2.weaponFlag, fight.CurrentAdditionalWeapon2.level, ref weaponCompaInfo, false, 0f, false);

        currentTrashWeaponUI.Setup(fight, fight.CurrentTrashWeapon);
        newTrashWeaponUI.Setup(fight, CurrentNewWeaponInfo);

        // Snaps both cards to the start slot, so the first frame does not lerp in from an old
        // position.
        SetStartPos();
    }

    private void SetStartPos()
    {
        // When switching is allowed the selection starts on slot 2, otherwise it is locked on
        // trash.
        if (fightComponent.canSwitchWeapon.GetValue(fightComponent.controller))
        {
            indexWeapon = 2;
            targetPosition = weaponSlot2.position;
        }
        else
        {
            indexWeapon = 3;
            targetPosition = weaponSlotTrash.position;
        }

        // Both cards share one position, so switching between them during navigation shows no
        // jump.
        newWeapon.transform.position = targetPosition;
        newTrashWeaponUI.transform.position = targetPosition;
    }

    private void UpdateButtonText()
    {
        // On the trash row the button reads stockTerm, otherwise switchTerm. ForceUpdateCanvases
        // makes the layout pick up the new text at once.
        switchButtonText.Term = indexWeapon == 3 ? stockTerm : switchTerm;
        Canvas.ForceUpdateCanvases();
    }

    private void TakeWeapon()
    {
        // Input is disabled first so no further validate or cancel is processed for this menu.
        InputEnabled = false;

        PlayerMeleeFightComponent.WeaponInfo oldWeaponInfo = null;
        bool isTrash = false;
        switch (indexWeapon)
        {
            case 1:
                // A new WeaponInfo is built from the slot before ChangeWeapon runs, so
                // PreviousWeapon and the callback see the weapon being replaced.
                oldWeaponInfo = new PlayerMeleeFightComponent.WeaponInfo(fightComponent.CurrentAdditionalWeapon1);
                break;
            case 2:
                oldWeaponInfo = new PlayerMeleeFightComponent.WeaponInfo(fightComponent.CurrentAdditionalWeapon2);
                break;
            case 3:
                oldWeaponInfo = null;
                isTrash = true;
                break;
        }

        PreviousWeapon = oldWeaponInfo;
        if(isTrash)
        {
            fightComponent.TrashWeapon(CurrentNewWeaponInfo);
            onTrash?.Execute(this);
        }
        else
        {
            // indexWeapon (1 or 2) tells ChangeWeapon which additional slot to overwrite.
            fightComponent.ChangeWeapon(CurrentNewWeaponInfo, true, indexWeapon);
            onValidate?.Execute(this);
        }

        // The menu is hidden, and the game resumed, before OnSwapWeapon listeners run.
        HideUI();

        OnSwapWeapon?.Invoke(true, false, oldWeaponInfo);
    }

    private void Cancel()
    {
        InputEnabled = false;

        // Passes false to HideUI, whereas TakeWeapon uses HideUI's default of true.
        HideUI(false);

        OnSwapWeapon?.Invoke(false, false, CurrentNewWeaponInfo);
        onCancel?.Execute(this);
    }

    private void UpDirection()
    {
        if (!fightComponent.canSwitchWeapon.GetValue(fightComponent.controller)) return;
        if (indexWeapon == 2)
        {
            indexWeapon = 1;
            targetPosition = weaponSlot1.position;
        }
        else if (indexWeapon == 3)
        {
            // Leaving trash re-shows the weapon card and re-runs DisplayWith for the offered
            // weapon before swapping the visible card.
            indexWeapon = 2;
            newWeapon.gameObject.SetActive(true);
            newWeapon.DisplayWith(fightComponent, CurrentNewWeaponInfo.weaponFlag, CurrentNewWeaponInfo.level, ref weaponCompaInfo, false, 0f, true);
            newTrashWeaponUI.gameObject.SetActive(false);
            targetPosition = weaponSlot2.position;
        }

        // Arrows, button text and onSwitch refresh after every call, even when the index did not
        // change.
        DisplayArrows();

        UpdateMoveArrows();

        UpdateButtonText();

        onSwitch?.Execute(this);
    }
    private void DisplayArrows()
    {
        arrowWeapon1.SetActive(indexWeapon == 1);
        arrowWeapon2.SetActive(indexWeapon == 2);
        arrowWeapon3.SetActive(indexWeapon == 3);
    }
    private void DownDirection()
    {
        if (!fightComponent.canSwitchWeapon.GetValue(fightComponent.controller)) return;
        if (indexWeapon == 1)
        {
            indexWeapon = 2;
            targetPosition = weaponSlot2.position;
        }
        else if(indexWeapon == 2)
        {
            indexWeapon = 3;
            // Entering trash hides the weapon card and shows the trash card at the same moving
            // position.
            newWeapon.Hide();
            newTrashWeaponUI.gameObject.SetActive(true);
            targetPosition = weaponSlotTrash.position;
        }

        DisplayArrows();

        UpdateMoveArrows();

        UpdateButtonText();

        onSwitch?.Execute(this);
    }
    public void Update()
    {
        // Every input branch requires InputEnabled and IsDisplay, so nothing is read while the
        // menu is hidden or during the start delay.
        if (InputEnabled && IsDisplay && ReInput.players.GetPlayer(0).GetButtonDown(RewiredActions.UIValidate) && indexWeapon != -1)
        {
            TakeWeapon();
        }

        if (InputEnabled && IsDisplay && ReInput.players.GetPlayer(0).GetButtonDown(RewiredActions.UICancel))
        {
            Cancel();
        }

        // A positive axis moves toward slot 1. With timingInput at 0.2, a held stick steps one row
        // every 0.2 s of unscaled time.
        if (InputEnabled && IsDisplay && ReInput.players.GetPlayer(0).GetAxis(RewiredActions.UIVertical) > 0f && indexWeapon != 1 && currentInputCd <= 0f)
        {
            UpDirection();
            currentInputCd = timingInput;
        }

        if (InputEnabled && IsDisplay && ReInput.players.GetPlayer(0).GetAxis(RewiredActions.UIVertical) < 0f && indexWeapon != 3 && currentInputCd <= 0f)
        {
            DownDirection();
            currentInputCd = timingInput;
        }

        // Each frame covers the fraction moveSpeed*dt of the remaining gap, an ease-out. With
        // moveSpeed 1 at 60 fps, that is about 1/60 of the distance per frame.
        newWeapon.transform.position = Vector3.Lerp(newWeapon.transform.position, targetPosition, moveSpeed * Time.unscaledDeltaTime);
        newTrashWeaponUI.transform.position = newWeapon.transform.position;

        // The cooldown keeps falling below zero while idle; the checks only need it to be <= 0.
        currentInputCd -= Time.unscaledDeltaTime;
    }
}
