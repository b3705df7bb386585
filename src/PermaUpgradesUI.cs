/*
 * Shows the permanent-upgrade list with the player's current level and XP, lets the player scroll
 * it with the vertical axis, and closes it on cancel. DisplayUI calls Init, which destroys the old
 * rows, rebuilds one row per upgrade level from the upgrades manager, and sets a flag. LateUpdate
 * reads that flag after the rows exist, forces a layout pass and scrolls to the current level's
 * row. From then on, Update handles each frame: cancel input hides the module, and any other input
 * moves scrollTarget, which the ScrollRect then eases toward.
 */
using Magic.Core;
using I2.Loc;
using Magic.Helpers;
using Magic.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PermaUpgradesUI : UIModule
{
    // Rewired action ids
    private const int VerticalScrollAction = RewiredActions.UIVertical;
    private const int CancelAction = RewiredActions.UICancel;

    [I2Term]
    public string levelTerm;

    public TextMeshProUGUI lvlText;
    public ProgressBarUI xpBar;
    public GPE_PermaUpgrade parent;
    public GameObject slotPrefab;
    public Transform contentTransform;
    public ScrollRect scrollRect;
    public float vertialScrollSpeed;
    public float scrollLerpSpeed;
    public Image topArrow;
    public Image bottomArrow;
    public GameAction[] onOpenMenuActions;
    public GameAction[] onCloseMenuActions;
    public GameAction[] onScrollMenuActions;

    /// <summary>
    /// Assigned from the manager's list on each Init; it is read in list order, so that order
    /// decides the order of the rows.
    /// </summary>
    private List<PermanentUpgrade> allUpgrades;
    /// <summary>
    /// Holds one entry per distinct upgrade level, in the order each level first appears;
    /// LateUpdate indexes it by level.
    /// </summary>
    private List<PermanentUpgradeUISlot> allSlots = new List<PermanentUpgradeUISlot>();
    /// <summary>
    /// A value of -1 means there is no target, so the ScrollRect moves on its own; any other value
    /// is a normalized position from 0 (bottom) to 1 (top).
    /// </summary>
    private float scrollTarget;
    private bool needToScrollToCurrentLevel;
    private bool inScrollInput;

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the old children are deactivated to keep
    /// them out of the layout until then.
    /// </summary>
    private void ResetAllSlots()
	{
        foreach (Transform child in contentTransform)
        {
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }

        // The list is cleared together with the children so GetSlotForLevel never returns a row
        // that is about to be destroyed.
        allSlots.Clear();
    }

    public override void DisplayUI(bool instant = true)
    {
        // Init runs after the base display and before the menu input rule is enabled. HideUI
        // undoes that rule and gives input back to the parent's listener.
        base.DisplayUI(instant);
        Init();
        DAPauseManager.singleton.EnableMenuInputRule(true);
        onOpenMenuActions?.Execute(this);
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);
        DAPauseManager.singleton.EnableMenuInputRule(false);
        parent.inputListener.enabled = true;
        onCloseMenuActions?.Execute(this);
    }

    public void Init()
    {
        ResetAllSlots();
        allUpgrades = SingletonMagic<PermanentUpgradesManager>.singleton.upgradeList.upgradeList;
        int currentLvl = SingletonMagic<PermanentUpgradesManager>.singleton.GetCurrentLevel();
        // The translated term is used as a format string, and its placeholder receives the current
        // level.
        lvlText.text = string.Format(LocalizationManager.GetTranslation(levelTerm), currentLvl);
        // At max level the XP bar is hidden. Otherwise it shows current XP against the XP needed
        // for the next level.
        if (SingletonMagic<PermanentUpgradesManager>.singleton.IsMaxLevel())
        {
            xpBar.gameObject.SetActive(false);

        }
        else
        {
            InitXpBar(SingletonMagic<PermanentUpgradesManager>.singleton.GetCurrentXp(), SingletonMagic<PermanentUpgradesManager>.singleton.GetCurrentLevelUpXpNeeded());
        }

        GenerateContent();
        // Scrolling to the current level is left to LateUpdate, because the new rows have no final
        // positions yet.
        needToScrollToCurrentLevel = true;
    }


    private void InitXpBar(float currentXp, float maxXp)
    {
        xpBar.gameObject.SetActive(true);
        xpBar.InitProgressBar(maxXp);
        xpBar.UpdateValues(currentXp, maxXp);
        // The ratio is current over needed XP; for example, 30 of 120 gives 0.25. The true
        // argument is passed so the bar applies this ratio at once.
        xpBar.ApplyNewProgressRatio(currentXp / maxXp, true);
    }

    private void GenerateContent()
    {
        for(int i = 0; i < allUpgrades.Count; i++)
        {
            // Upgrades that share a level are merged into one row. A later upgrade with the same
            // level only appends its description to the existing row.
            PermanentUpgradeUISlot slot = GetSlotForLevel(allUpgrades[i].upgradeLevel);
            if (slot != null)
            {
                slot.AddAdditionalDesc(allUpgrades[i].descriptionTerm);
            }
            else
            {
                PermanentUpgradeUISlot newSlot = Instantiate(slotPrefab, contentTransform).GetComponent<PermanentUpgradeUISlot>();
                // If the prefab has no PermanentUpgradeUISlot, the upgrade is dropped and no row
                // is added.
                if (newSlot)
                {
                    // A row counts as unlocked when the current level is above 0 and not below the
                    // row's level. At level 3, rows for levels 1 to 3 are unlocked and level 4 is
                    // not; at level 0, every row is locked.
                    newSlot.Init(allUpgrades[i].descriptionTerm, allUpgrades[i].upgradeLevel, (SingletonMagic<PermanentUpgradesManager>.singleton.currentLevel > 0 && !(SingletonMagic<PermanentUpgradesManager>.singleton.currentLevel < allUpgrades[i].upgradeLevel)));
                    allSlots.Add(newSlot);
                }
            }
        }
    }

    private PermanentUpgradeUISlot GetSlotForLevel(int level)
    {
        for(int i = 0; i < allSlots.Count; i++)
        {
            if(allSlots[i].Level == level)
            {
                return allSlots[i];
            }
        }

        return null;
    }

    // Update is called once per frame
    void Update()
    {
        // Cancel is checked first. On the frame the module hides, no scrolling is applied.
        if (IsCancelInputPressed())
        {
            HideUI();
            return;
        }
        UpdateScroll();
    }

    /// <summary>
    /// Axis values whose magnitude is at or below this threshold are treated as no input.
    /// </summary>
    public float verticalMoveSensibility = 0.5f;

    public void UpdateScroll()
    {
        //vertical scroll
        float verticalInput = Rewired.ReInput.players.Players[0].GetAxis(VerticalScrollAction);
        // A fresh scroll starts from the current position when there is no target yet.
        if (Mathf.Abs(verticalInput) > verticalMoveSensibility)
        {
            if (scrollTarget == -1)
                scrollTarget = scrollRect.verticalNormalizedPosition;

            // The ratio viewport/(content - viewport) turns one viewport height into normalized
            // units. With a 400 viewport and 1200 content, one second of full input moves 0.5 ×
            // vertialScrollSpeed.
            scrollTarget += verticalInput * (scrollRect.viewport.rect.height / (scrollRect.content.rect.height - scrollRect.viewport.rect.height)  ) * vertialScrollSpeed * Time.unscaledDeltaTime;
            scrollTarget = Mathf.Clamp(scrollTarget, 0, 1);

            // The scroll actions fire only on the first frame of a held input, not on every frame
            // it is held.
            if(!inScrollInput)
            {
                onScrollMenuActions?.Execute(this);
            }

            inScrollInput = true;
        }

		else
		{
            inScrollInput = false;
        }
		
        // When the ScrollRect has its own velocity, from dragging or inertia, the target is
        // dropped so the easing doesn't fight that motion.
        if (scrollTarget != -1 && scrollRect.velocity.y != 0)
            scrollTarget = -1;

        //vertical scroll - end

        if (scrollTarget != scrollRect.verticalNormalizedPosition && scrollTarget != -1)
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, scrollTarget, Time.unscaledDeltaTime * scrollLerpSpeed);

        //updating arrows

        if (scrollRect.verticalNormalizedPosition >= 0.99)
        {
            topArrow.enabled = false;
            bottomArrow.enabled = true;
        }
        else if (scrollRect.verticalNormalizedPosition <= 0.01)
        {
            topArrow.enabled = true;
            bottomArrow.enabled = false;
        }
        else
        {
            topArrow.enabled = true;
            bottomArrow.enabled = true;
        }
    }

    private bool IsCancelInputPressed()
    {
        return Rewired.ReInput.players.GetPlayer(0).GetButtonDown(CancelAction);
    }

    public void LateUpdate()
    {
        if(needToScrollToCurrentLevel)
        {
            // The layout is rebuilt first so the row positions and content height read below are
            // current.
            LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.content.transform as RectTransform);
            // At level 1 or below, or when all content fits in the viewport, the list simply snaps
            // to the top.
            if (SingletonMagic<PermanentUpgradesManager>.singleton.currentLevel <= 1 || scrollRect.content.rect.height < scrollRect.viewport.rect.height)
            {
                scrollTarget = 1;
                scrollRect.verticalNormalizedPosition = 1;
                needToScrollToCurrentLevel = false;
                return;
            }
            // The row at index currentLevel - 1 is taken as the current level's row. Its |y| minus
            // half its height is the distance from the content top to the row's top edge. With
            // content 2000, viewport 500, row y -900 and height 200, the offset is 800 and the
            // target is 1 - 800/1500 ≈ 0.47.
            float offsetToTop = Mathf.Abs(allSlots[SingletonMagic<PermanentUpgradesManager>.singleton.currentLevel - 1].transform.localPosition.y);
            offsetToTop -= (allSlots[SingletonMagic<PermanentUpgradesManager>.singleton.currentLevel - 1].transform as RectTransform).sizeDelta.y / 2;
            scrollTarget = Mathf.Max(0, 1 - offsetToTop / (scrollRect.content.rect.height - scrollRect.viewport.rect.height));
            scrollRect.verticalNormalizedPosition = scrollTarget;
            needToScrollToCurrentLevel = false;
        }
    }
}
