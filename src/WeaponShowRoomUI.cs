/*
 * Runs the weapon showroom menu. On Awake it builds a pool of hidden slots as large as the biggest
 * weapon category. Each time a tab is filled, FillCategory reuses the pool from index 0 for the
 * weapons that can be shown, sorts them by rarity and selects the first. Update reads Rewired
 * input for player 0 to pick entries, switch tabs, choose a level (DEBUG only), give the weapon or
 * close the menu. A target value with -1 as its "none" sentinel drives a smooth auto-scroll that
 * keeps the selected entry in view. The NPC must set GPEBehaviour, weaponVisual and GPEAnimator
 * before DisplayUI runs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Magic.Helpers;
using I2.Loc;
using Rewired;

public class WeaponShowRoomUI : Magic.UI.UIModule
{
    #region VARIABLES
    [ImportantField(ImportantFieldSettings.EXPANDED_NOT_EDITABLE)]
    public ASG_Group allDeathWeapons;

    #region DISPLAY
    public Transform content;
    public GameObject slotPrefab;
    /// <summary>
    /// The subset of allSlots shown for the current tab, in display order. currentWeaponIndex
    /// indexes this list.
    /// </summary>
    List<WeaponShowRoomSlot> currentSlots = new List<WeaponShowRoomSlot>();
    List<WeaponShowRoomSlot> allSlots = new List<WeaponShowRoomSlot>();

    public Sprite weaponIcon; 
    public Text weaponTitle;
    public Text weaponDesc;

    public List<EncyclopediaTabUI> tabs;
    /// <summary>
    /// Category strings compared with each flag's GetCategory. Index i here matches tabs[i].
    /// </summary>
    public List<string> tabsFlagCtg;

    public ScrollRect entriesScrollRect;
    public WeaponDetailUI weaponDetailUI;
    public GameObject weaponDetailLockedUI;

    public WeaponVisualBehavior weaponVisual;

    public WeaponShowRoom_NPC.EBehaviour GPEBehaviour { get; set; }
    public Animator GPEAnimator;
    #endregion

    #region INPUT
    public float entryTimeBetweenMove = 0.1f;
    public float verticalMoveSensibility = 0.5f;
    public float feedbackCooldown = 0.5f;

    public float autoScrollSpeed = 1;
    /// <summary>
    /// Normalized scroll position being eased toward, or -1 when no auto-scroll is running.
    /// </summary>
    float scrollTarget = -1f;
    #endregion

    #region SOUND
    public GameAction[] onOpenMenuActions;
    public GameAction[] onCloseMenuActions;
    public GameAction[] onSwitchCategoryMenuActions;
    public GameAction[] onSwitchWeaponMenuActions;
    public GameAction[] onValidateLockedWeaponMenuActions;
    public GameAction[] onValidateUnlockedWeaponMenuActions;
    #endregion

    #region LEVEL
    public GameObject levelFolder;
    public WeaponLevelUI[] levels;
    #endregion

    #region DATA
    int currentCategory;
    int currentWeaponIndex;
    #endregion

    #region TIME
    float moveTimer;
    float currentFeedbackCooldown;
    #endregion

    #region ACCESSOR
    /// <summary>
    /// Level passed to GiveWeapon, kept within 0–3 by SelectNextPreviousLevel.
    /// </summary>
    int currentWeaponLevel;
    #endregion

    #endregion

    #region BASE METHODS

    public override void Awake()
    {
        base.Awake();

        InitSlot();
    }

    /// <summary>
    /// The pool size is the largest per-tab weapon count. For example, tabs holding 3, 5 and 2
    /// weapons give 5 slots, enough for any tab without instantiating again.
    /// </summary>
    void InitSlot()
    {
        allSlots.Clear();

        int slotMax = 0;
        for (int i = 0; i < tabsFlagCtg.Count; i++)
        {
            int counter = 0;

            foreach (var couple in allDeathWeapons.allData.flagToDataCouples)
            {
                if (couple.flag.GetCategory == tabsFlagCtg[i])
                {
                    counter++;
                }
            }

            if (counter > slotMax)
            {
                slotMax = counter;
            }
        }

        for (int i = 0; i < slotMax; i++)
        {
            WeaponShowRoomSlot newSlot = Instantiate(slotPrefab, content).GetComponent<WeaponShowRoomSlot>();
            // Prefabs lacking the slot component are not pooled, so the pool can hold fewer slots
            // than slotMax.
            if (newSlot)
            {
                newSlot.gameObject.SetActive(false);

                allSlots.Add(newSlot);
            }
        }
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        // Unlock states are refreshed before the first tab is filled, so the slots reflect current
        // progress.
        SingletonNoEdit<UnlockedItemManager>.singleton.RefreshUnlockedItems();

        currentCategory = 0;
        currentWeaponIndex = 0;
        FillCategory(0, false);

        currentWeaponLevel = 0;
        // Level selection exists only in the DEBUG showroom. The level resets to 0 on each
        // opening.
        levelFolder.SetActive(GPEBehaviour == WeaponShowRoom_NPC.EBehaviour.DEBUG);
        UpdateLevelIcons();

        // Paired with EnableMenuInputRule(false) in HideUI.
        DAPauseManager.singleton.EnableMenuInputRule(true);

        onOpenMenuActions?.Execute(this);
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);

        DAPauseManager.singleton.EnableMenuInputRule(false);

        weaponVisual.Reset();

        onCloseMenuActions?.Execute(this);
    }

    #endregion

    #region UPDATE

    /// <summary>
    /// Only one action is handled per frame, in priority order: validate, cancel, previous tab,
    /// next tab, then stick movement. Button presses return early, so the feedback cooldown does
    /// not tick on those frames.
    /// </summary>
    public void Update()
    {
        UpdateScroll();

        if (IsValidateInputPressed())
        {
            // An empty tab has no slot to give.
            if (currentSlots.Count == 0)
                return;
            if (currentSlots[currentWeaponIndex].IsUnlock)
            {
                currentSlots[currentWeaponIndex].GiveWeapon(currentWeaponLevel);

                // The weapon is given on every press. The visual and sound feedback are throttled
                // by feedbackCooldown.
                if(currentFeedbackCooldown <= 0)
                {
                    weaponVisual.OnTakeItem(false, true);

                    currentFeedbackCooldown = feedbackCooldown;
                    onValidateUnlockedWeaponMenuActions?.Execute(this);
                }
            }
            else
            {
                if (currentFeedbackCooldown <= 0)
                {
                    onValidateLockedWeaponMenuActions?.Execute(this);
                }
            }
            return;
        }
        else if (IsCancelInputPressed())
        {
            HideUI(false);
            return;
        }
        else if (IsPreviousInputPressed())
        {
            ChangeToNextTab(false);
            return;
        }
        else if (IsNextInputPressed())
        {
            ChangeToNextTab(true);
            return;
        }
        else if(moveTimer < 0)
        {
            float verticalMove = ReInput.players.Players[0].GetAxis((int)EMenuInput.MoveY);
            float horizontalMove = ReInput.players.Players[0].GetAxis((int)EMenuInput.MoveX);

            if (Mathf.Abs(verticalMove) > verticalMoveSensibility)
            {
                // A negative Y axis (stick down) moves to the next entry in the list.
                SelectNextPreviousEntry(verticalMove < 0);
                moveTimer = entryTimeBetweenMove;
                return;
            }
            else if(GPEBehaviour == WeaponShowRoom_NPC.EBehaviour.DEBUG && Mathf.Abs(horizontalMove) > verticalMoveSensibility)
            {
                SelectNextPreviousLevel(horizontalMove > 0);
                moveTimer = entryTimeBetweenMove;
            }
        }
        else
        {
            moveTimer -= Time.unscaledDeltaTime;
        }

        if(currentFeedbackCooldown > 0)
        {
            currentFeedbackCooldown -= Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Any scroll velocity, such as the player dragging the list, cancels the target. Otherwise the
    /// position eases toward the target by unscaledDeltaTime × autoScrollSpeed each frame, so it
    /// keeps moving while the game is paused.
    /// </summary>
    void UpdateScroll()
    {
        if (scrollTarget != -1 && entriesScrollRect.velocity.y != 0)
        {
            scrollTarget = -1; // Lerp end if player scroll the list himslef
        }

        if (scrollTarget != entriesScrollRect.verticalNormalizedPosition && scrollTarget != -1)
        {
            entriesScrollRect.verticalNormalizedPosition = Mathf.Lerp(entriesScrollRect.verticalNormalizedPosition, scrollTarget, Time.unscaledDeltaTime * autoScrollSpeed);
        }
    }

    /// <summary>
    /// Clamps at both ends without wrapping. Resetting the feedback cooldown lets the next validate
    /// play its feedback at once.
    /// </summary>
    void SelectNextPreviousEntry(bool next)
    {
        // An empty tab has nothing to move to.
        if (currentSlots.Count == 0)
            return;
        int newIndex = currentWeaponIndex;
        if (next)
        {
            newIndex = Mathf.Min(currentSlots.Count - 1, newIndex + 1);
        }
        else
        {
            newIndex = Mathf.Max(0, newIndex - 1);
        }

        SelectWeapon(newIndex);

        currentFeedbackCooldown = 0;
    }

    /// <summary>
    /// Does nothing at either end of the tab list, so neither the Switch trigger nor the sound
    /// fires there.
    /// </summary>
    void ChangeToNextTab(bool next)
    {
        if (next && currentCategory < tabsFlagCtg.Count - 1)
        {
            currentCategory++;
            FillCategory(currentCategory, true);

            GPEAnimator.SetTrigger("Switch");
        }
        else if (!next && currentCategory > 0)
        {
            currentCategory--;
            FillCategory(currentCategory, true);

            GPEAnimator.SetTrigger("Switch");
        }
    }

    /// <summary>
    /// Shows only weapons that are unlocked, or every weapon in DEBUG. The counter still counts
    /// every weapon in the category. For example, 2 unlocked out of 5 gives "2/5".
    /// </summary>
    void FillCategory(int category, bool doSound = false)
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            tabs[i].SetSelected(category == i);
        }

        foreach (WeaponShowRoomSlot activatedSlot in currentSlots)
        {
            activatedSlot.gameObject.SetActive(false);
            activatedSlot.OnDeselect();
        }

        currentSlots.Clear();
        currentWeaponIndex = 0;

        int currentSlotIndex = 0;
        int allCount = 0;
        foreach (var couple in allDeathWeapons.allData.flagToDataCouples)
        {
            if (couple.flag.GetCategory == tabsFlagCtg[category])
            {
                if (SingletonNoEdit<UnlockedItemManager>.singleton.IsItemUnlocked(couple.flag) || GPEBehaviour == WeaponShowRoom_NPC.EBehaviour.DEBUG)
                {
                    // Slots are taken from the pool in order, which relies on the pool being sized
                    // to the largest category in InitSlot.
                    currentSlots.Add(allSlots[currentSlotIndex]);
                    allSlots[currentSlotIndex].Setup(this, couple.flag, couple.data, currentCategory);
                    allSlots[currentSlotIndex].gameObject.SetActive(true);

                    currentSlotIndex++;
                }

                allCount++;
            }
        }
        tabs[category].counterText.text = string.Format("{0}/{1}", currentSlotIndex, allCount);

        // The list jumps to the top with no momentum and no pending auto-scroll before the new
        // selection is focused.
        scrollTarget = -1;
        entriesScrollRect.verticalNormalizedPosition = 1;
        entriesScrollRect.velocity = Vector2.zero;

        // Sorting and then setting sibling indices makes the on-screen order match currentSlots,
        // so index 0 is selected as the first visible entry.
        currentSlots.Sort(new WeaponShowRoomSlot.RarityComparer());
        for (int i = 0; i < currentSlots.Count; i++)
        {
            currentSlots[i].transform.SetSiblingIndex(i);
        }

        if (currentSlots.Count > 0)
        {
            SelectWeapon(0);
        }

        if (doSound)
        {
            onSwitchCategoryMenuActions?.Execute(this);
        }
    }

    /// <summary>
    /// Deselects the old slot only when the index changes. FillCategory has already deselected
    /// everything and reset the index to 0.
    /// </summary>
    void SelectWeapon(int index)
    {
        if (currentWeaponIndex != index)
        {
            currentSlots[currentWeaponIndex].OnDeselect();
        }

        currentWeaponIndex = index;
        currentSlots[currentWeaponIndex].OnSelect();

        // The detail panels are updated only when a spawned player has a
        // PlayerMeleeFightComponent. Otherwise they keep their previous state.
        PlayerMeleeFightComponent currentPlayerFighter = PlayerSpawner.AtLeastOneSpawnedPlayer()? PlayerSpawner.GetFirstPlayer().controller.GetComponentInChildren<PlayerMeleeFightComponent>() : null;
        if(currentPlayerFighter)
        {
            if (currentSlots[currentWeaponIndex].IsUnlock)
            {
                // A weapon with no upgrade info has no details to show.
                weaponDetailUI.gameObject.SetActive(currentSlots[currentWeaponIndex].UpgradeInfo != null);
                weaponDetailLockedUI.SetActive(false);

                if (currentSlots[currentWeaponIndex].UpgradeInfo != null)
                    weaponDetailUI.DisplayWeapon(currentPlayerFighter, currentSlots[currentWeaponIndex].WeaponFlag, currentSlots[currentWeaponIndex].UpgradeInfo, 0, false, false, false);
            }
            else
            {
                weaponDetailUI.gameObject.SetActive(false);
                weaponDetailLockedUI.SetActive(true);

                weaponVisual.DisplayLockedWeapon(tabsFlagCtg[currentCategory]);
            }
        }

        onSwitchWeaponMenuActions?.Execute(this);
        FocusOnEntry(currentSlots[currentWeaponIndex]);
    }

    public void ChangeWeapon(AttackSetGroup asg)
    {
        weaponIcon = asg.inGameDescription.inGameIcon;
        weaponTitle.text = asg.inGameDescription.TranslatedInGameName;
        weaponDesc.text = asg.inGameDescription.TranslatedInGameDescription;
    }
    
    public void TrySpawn(AttackSetGroup asg)
    {

    }

    public void SetWeaponDesc(AttackSetGroup asg)
    {

    }

    #endregion

    #region INPUTS

    bool IsValidateInputPressed()
    {
        return ReInput.players.GetPlayer(0).GetButtonDown((int)EMenuInput.Submit);
    }

    bool IsCancelInputPressed()
    {
        return ReInput.players.GetPlayer(0).GetButtonDown((int)EMenuInput.Cancel);
    }

    bool IsPreviousInputPressed()
    {
        return ReInput.players.GetPlayer(0).GetButtonDown((int)EMenuInput.LeftTab);
    }

    bool IsNextInputPressed()
    {
        return ReInput.players.GetPlayer(0).GetButtonDown((int)EMenuInput.RightTab);
    }

    #endregion

    /// <summary>
    /// Does nothing when the whole list fits in the viewport. Offsets are measured downward from
    /// the content top, and -localPosition.y is taken as the entry's center on that axis. Example:
    /// content 1000, viewport 400 and position 1 give a visible range of 0–400. An entry centered
    /// at 450 with height 100 ends at 500, so the target is 1 − 100/600 ≈ 0.833, which makes the
    /// visible range 100–500.
    /// </summary>
    void FocusOnEntry(WeaponShowRoomSlot slotEntry)
    {
        if(entriesScrollRect.viewport.rect.height >= entriesScrollRect.content.rect.height)
        {
            return;
        }

        // min means down, max means up
        float entriesScreenMin = (1 - entriesScrollRect.verticalNormalizedPosition) * (entriesScrollRect.content.rect.height - entriesScrollRect.viewport.rect.height);
        float entriesScreenMax = entriesScreenMin + entriesScrollRect.viewport.rect.height;

        float center = slotEntry.rectTransform.localPosition.y * -1;

        float entryMax = Mathf.Min(center + slotEntry.rectTransform.rect.height / 2f, entriesScrollRect.content.rect.height);
        float entryMin = Mathf.Max(center - slotEntry.rectTransform.rect.height / 2f, 0);

        if(entryMax > entriesScreenMax) // Go to the previous entry
        {
            scrollTarget = entriesScrollRect.verticalNormalizedPosition - (entryMax - entriesScreenMax)/(entriesScrollRect.content.rect.height - entriesScrollRect.viewport.rect.height);
        }
        else if(entryMin < entriesScreenMin) // Go to the next entry
        {
            scrollTarget = entriesScrollRect.verticalNormalizedPosition - (entryMin - entriesScreenMin)/(entriesScrollRect.content.rect.height - entriesScrollRect.viewport.rect.height);
        }
    }

    /// <summary>
    /// Icon i is lit when the level is above i. For example, level 2 lights icons 0 and 1.
    /// </summary>
    public void UpdateLevelIcons()
    {
        if (GPEBehaviour != WeaponShowRoom_NPC.EBehaviour.DEBUG)
        {
            return;
        }

        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].Display(currentWeaponLevel > i);
        }
    }

    void SelectNextPreviousLevel(bool next)
    {
        if (next)
        {
            currentWeaponLevel++;
        }
        else
        {
            currentWeaponLevel--;
        }

        currentWeaponLevel = Mathf.Clamp(currentWeaponLevel, 0, 3);
        UpdateLevelIcons();
    }
}
