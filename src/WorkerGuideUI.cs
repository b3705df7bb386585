/*
 * Runs a two-level guide browser: a list of group items, a list of entry items for the selected
 * group, and a detail panel for the selected entry that shows its title, its descriptions and a
 * picture loaded asynchronously. Opening the UI calls FillWorkerGuide, which builds group items
 * from the WorkerGuideManager data and then selects either a requested override entry or the first
 * group. SelectGroup refills the pooled entry items and brings back the entry last chosen in that
 * group. SelectEntry fills the detail panel and requests a scroll that LateUpdate carries out.
 * Update reads Rewired axes for navigation with a delay between moves, and eases both scroll views
 * toward their targets.
 */
using System.Collections.Generic;
using I2.Loc;
using Magic.Helpers;
using Magic.UI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class WorkerGuideUI : UIModule
{
    /// <summary>
    /// Seconds to wait after an entry step or a group step before the next stick input is read.
    /// </summary>
    public float entryTimeBetweenMove = 0.1f;
    public float groupTimeBetweenMove = 0.1f;
    /// <summary>
    /// Absolute axis values must exceed these to count as a move.
    /// </summary>
    public float verticalMoveSensibility = 0.5f;
    public float horizontalMoveSensibility = 0.5f;
    public float descriptionVertialScrollSpeed = 1;
    public float descScrollLerpSpeed = 1;
    /// <summary>
    /// Extra height added to the entry list content beyond the summed entry heights.
    /// </summary>
    public float entriesListScrollOffset = 60;
    public float autoScrollSpeed = 1;
    /// <summary>
    /// Height used to decide when the entry list scroll arrows show.
    /// </summary>
    public float itemHeight = 75;
    /// <summary>
    /// One description slot. Slot 0 holds the main description, and slot i holds
    /// additionalDescription[i-1].
    /// </summary>
    [System.Serializable] public class DescriptionInfo
    {
        public Localize text;
        public GameObject interTextSpace;
    }
    
    public RectTransform groupListHolder;
	public RectTransform itemListHolder;
	public Localize itemText;
    public List<DescriptionInfo> itemsDescription;
    public TextMeshProUGUI moreText;
    [I2Term]
    public string moreTextUnlockTerm;
    public ScrollRect descriptionScrollRect;
    public GameObject itemImageContainer;
	public GameObject groupItemPrefab;
	public GameObject entryItemPrefab;
    public Animator entriesAnimator;
    public Animator entryInfoAnimator;
    public GameObject descriptionScrollArrowUp;
    public GameObject descriptionScrollArrowDown;

    public ScrollRect entriesScrollRect;
    public RectTransform entriesListContent;
    public GameObject scrollArrowUp;
    public GameObject scrollArrowDown;
    
    public GameAction[] onSelectGroup;
    public GameAction[] onSelectEntry;

    /// <summary>
    /// Pooled items, reused across fills. Items beyond the current data count stay inactive.
    /// </summary>
    List<WorkerGuideGroupItemUI> instanciatedGroupItem = new List<WorkerGuideGroupItemUI>();
	List<WorkerGuideEntryItemUI> instanciatedEntryItem = new List<WorkerGuideEntryItemUI>();
    WorkerGuideGroupItemUI currentDisplayedGroup;
    WorkerGuideEntryItemUI currentDisplayedEntry;

    /// <summary>
    /// Update returns at once while this is set.
    /// </summary>
    bool inputDisable = false;
    /// <summary>
    /// Counts down in unscaled time. Navigation input is read only once it drops below zero.
    /// </summary>
    float moveTimer;
    /// <summary>
    /// Target normalized positions for easing the two scroll views. -1 means there is no target.
    /// </summary>
    float scrollTarget = -1;
    float descScrollTarget = -1;

    RectTransform instantiateSpriteAsset;
    /// <summary>
    /// Focus request set by FocusOnEntry and used up in the next LateUpdate.
    /// </summary>
    bool needToFocusOnEntry;
    bool needToFocusinstant;
    WorkerGuideEntryItemUI entryToFocus;
    /// <summary>
    /// Incremented on each image load, so a load that finishes late can tell it is out of date.
    /// </summary>
    int imageLoadVersion;

    /// <summary>
    /// Parallel to instanciatedGroupItem, and appended together with it in FillGroup. Each element
    /// stores the index of the entry last selected in that group.
    /// </summary>
    List<EntryGroupInfo> groupLastInfo = new List<EntryGroupInfo>();
    public class EntryGroupInfo
    {
        public int entryIndex = -1;
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        FillWorkerGuide();
    }

    public override void HideUI(bool instant = true)
    {
        // Clearing the current selections lets the next opening select the same group or entry
        // again, past the equality checks in SelectGroup and SelectEntry.
        base.HideUI(instant);
        currentDisplayedGroup = null;
        currentDisplayedEntry = null;
    }
    public void Update()
    {
        if (inputDisable)
            return;
        // After a move, the method returns early, so scroll arrows and scroll easing are skipped
        // that frame.
        if (moveTimer < 0)
        {
            float horizontalAxis = ReInput.players.Players[0].GetAxis(RewiredActions.UIHorizontal);
            float verticalAxis = ReInput.players.Players[0].GetAxis(RewiredActions.UIVertical);
            // Vertical input takes priority over horizontal. A positive axis moves to the previous
            // entry, up the list.
            if (Mathf.Abs(verticalAxis) > verticalMoveSensibility)
            {
                if (verticalAxis > 0)
                    SelectPreviousEntry();
                else
                    SelectNextEntry();
                moveTimer = entryTimeBetweenMove;
                return;
            }
            if (Mathf.Abs(horizontalAxis) > horizontalMoveSensibility)
            {
                if (horizontalAxis > 0)
                    SelectNextGroup();
                else
                    SelectPreviousGroup();
                moveTimer = groupTimeBetweenMove;
                return;
            }
        }
        else
            moveTimer -= Time.unscaledDeltaTime;
        // Example: itemHeight 75 and content height 750 give 0.1, so the down arrow shows only
        // while more than one item's worth of scroll is left below.
        float itemNormalisedHeight = itemHeight / entriesScrollRect.content.rect.height;
        bool isScrollable = entriesScrollRect.content.rect.height > (entriesScrollRect.viewport.rect.height);
        scrollArrowDown.SetActive(isScrollable && entriesScrollRect.verticalNormalizedPosition >= itemNormalisedHeight);
        scrollArrowUp.SetActive(isScrollable && entriesScrollRect.verticalNormalizedPosition <= 1 - itemNormalisedHeight);

        // Any velocity, as from dragging or DebugSpeed, cancels the eased auto-scroll so it does
        // not fight the user.
        if (scrollTarget != -1 && entriesScrollRect.velocity.y != 0)
            scrollTarget = -1;

        // Lerp with an unscaled time factor gives an ease-out that slows as the position nears the
        // target.
        if (scrollTarget != entriesScrollRect.verticalNormalizedPosition && scrollTarget != -1)
            entriesScrollRect.verticalNormalizedPosition = Mathf.Lerp(entriesScrollRect.verticalNormalizedPosition, scrollTarget, Time.unscaledDeltaTime * autoScrollSpeed);

        //Description stuff ===================
        isScrollable = descriptionScrollRect.content.rect.height > (descriptionScrollRect.viewport.rect.height);
        descriptionScrollArrowDown.SetActive(isScrollable && descriptionScrollRect.verticalNormalizedPosition > 0.01f);
        descriptionScrollArrowUp.SetActive(isScrollable && descriptionScrollRect.verticalNormalizedPosition < 0.99f);

        if (isScrollable)
        {
            float contentScrollAxis = ReInput.players.Players[0].GetAxis(RewiredActions.UIVerticalRight);
            // The right stick moves the target by a fraction equal to viewport/(content−viewport)
            // per second, times the speed. Example: viewport 300, content 900, axis 1, speed 1, dt
            // 0.02 gives +0.01 per frame, clamped to 0..1.
            if (Mathf.Abs(contentScrollAxis) > 0.5f)
            {
                // The target starts from the current position, so a new push continues from
                // wherever the view is.
                if(descScrollTarget == -1)
                    descScrollTarget = descriptionScrollRect.verticalNormalizedPosition;
                descScrollTarget += contentScrollAxis * (descriptionScrollRect.viewport.rect.height / (descriptionScrollRect.content.rect.height - descriptionScrollRect.viewport.rect.height)) * descriptionVertialScrollSpeed * Time.unscaledDeltaTime;
                descScrollTarget = Mathf.Clamp(descScrollTarget, 0, 1);
            }
        }

        if (descScrollTarget != -1 && descriptionScrollRect.velocity.y != 0)
            descScrollTarget = -1;

        if (descScrollTarget != descriptionScrollRect.verticalNormalizedPosition && descScrollTarget != -1)
            descriptionScrollRect.verticalNormalizedPosition = Mathf.Lerp(descriptionScrollRect.verticalNormalizedPosition, descScrollTarget, Time.unscaledDeltaTime * descScrollLerpSpeed);
    }

    void SelectFirstEntry()
    {
        // Picks the first unlocked entry in list order and selects it instantly. Nothing is
        // selected if every entry is locked.
        for (int i = 0; i < instanciatedEntryItem.Count; i++)
        {
            if (instanciatedEntryItem[i].associatedEntry.IsUnlock())
            {
                instanciatedEntryItem[i].SelectItem(true);
                break;
            }
        }
    }
    /// <summary>
    /// Walks upward from the current entry to the nearest unlocked one. The onSelectEntry actions
    /// run only when one is found.
    /// </summary>
    void SelectPreviousEntry()
    {
        int currentEntryIndex = instanciatedEntryItem.FindIndex(x => x == currentDisplayedEntry);
        for (int i = currentEntryIndex - 1; i >= 0; i--)
        {
            if (instanciatedEntryItem[i].associatedEntry.IsUnlock())
            {
                instanciatedEntryItem[i].SelectItem(false);
                if(onSelectEntry != null)
                    onSelectEntry.Execute(this);
                break;
            }
        }
    }
    void SelectNextEntry()
    {
        // Moving down skips inactive pooled items and locked entries. If nothing qualifies, the
        // selection stays as it is.
        int currentEntryIndex = instanciatedEntryItem.FindIndex(x => x == currentDisplayedEntry);
        for (int i = currentEntryIndex + 1; i < instanciatedEntryItem.Count; i++)
        {
            if (instanciatedEntryItem[i].gameObject.activeSelf)
            {
                if (instanciatedEntryItem[i].associatedEntry.IsUnlock())
                {
                    instanciatedEntryItem[i].SelectItem(false);
                    if (onSelectEntry != null)
                        onSelectEntry.Execute(this);
                    break;
                }
            }
        }
    }
    void SelectPreviousGroup()
    {
        // Same search over groups. Locked groups are skipped, and onSelectGroup runs only when a
        // move happens.
        int currentGroupIndex = instanciatedGroupItem.FindIndex(x => x == currentDisplayedGroup);
        for (int i = currentGroupIndex - 1; i >= 0; i--)
        {
            if (!instanciatedGroupItem[i].IsLock)
            {
                instanciatedGroupItem[i].SelectItem();
                if(onSelectGroup != null)
                    onSelectGroup.Execute(this);
                break;
            }
        }
    }
    void SelectNextGroup()
    {
        int currentGroupIndex = instanciatedGroupItem.FindIndex(x => x == currentDisplayedGroup);
        // Moving right also skips inactive pooled group items.
        for (int i = currentGroupIndex + 1; i < instanciatedGroupItem.Count; i++)
        {
            if (instanciatedGroupItem[i].gameObject.activeSelf)
            {
                if (!instanciatedGroupItem[i].IsLock)
                {
                    instanciatedGroupItem[i].SelectItem();
                    if (onSelectGroup != null)
                        onSelectGroup.Execute(this);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Finds the group that holds this entry by reference, selects that group's item, then looks up
    /// the entry's item among the current entry items. It returns true once the entry is found in
    /// the data, even if no item matched.
    /// </summary>
    bool SelectSpecificEntry(WorkerGuideEntriesData.WorkerGuideEntry entry)
    {
        for (int i = 0; i < SingletonNoEdit<WorkerGuideManager>.singleton.data.entriesGroups.Count; i++)
        {
            for (int j = 0; j < SingletonNoEdit<WorkerGuideManager>.singleton.data.entriesGroups[i].entries.Count; j++)
            {
                if (SingletonNoEdit<WorkerGuideManager>.singleton.data.entriesGroups[i].entries[j] == entry)
                {
                    WorkerGuideGroupItemUI groupItem = instanciatedGroupItem.Find(x => x.associatedGroup == SingletonNoEdit<WorkerGuideManager>.singleton.data.entriesGroups[i]);
                    if (groupItem)
                        groupItem.SelectItem();
                    WorkerGuideEntryItemUI entryItem = instanciatedEntryItem.Find(x => x.associatedEntry == entry);
                    if (entryItem)
                        entryItem.SelectItem(true);
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Clears the pending override entry and every group's remembered entry, so the next opening
    /// starts on defaults.
    /// </summary>
    public void ResetTempUIInfo()
    {
        nextOverrideEntry = null;
        for (int i = 0; i < groupLastInfo.Count; i++)
        {
            groupLastInfo[i].entryIndex = -1;
        }
    }
    WorkerGuideEntriesData.WorkerGuideEntry nextOverrideEntry;
    /// <summary>
    /// Stored until the next FillWorkerGuide. It is cleared only if the entry is found there.
    /// </summary>
    public void OverrideSelectedEntryAtOpen(WorkerGuideEntriesData.WorkerGuideEntry entry)
    {
        nextOverrideEntry = entry;
    }
    public void FillWorkerGuide()
    {
        FillGroup();
        // Clearing currentDisplayedGroup makes the following selection count as a change in
        // SelectGroup.
        currentDisplayedGroup = null;
        if (nextOverrideEntry != null && SelectSpecificEntry(nextOverrideEntry))
        {
            nextOverrideEntry = null;
            return;
        }
        // Default selection when there is no override, or the override entry is not in the data.
        instanciatedGroupItem[0].SelectItem();
    }

    void FillGroup()
    {
        // Without data the existing items are left untouched.
        if (SingletonNoEdit<WorkerGuideManager>.singleton.data == null)
            return;
        // Every pooled item is reset and hidden first, so groups left over from a larger previous
        // fill stay hidden.
        for (int i = 0; i < instanciatedGroupItem.Count; i++)
        {
            instanciatedGroupItem[i].Reset();
            instanciatedGroupItem[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < SingletonNoEdit<WorkerGuideManager>.singleton.data.entriesGroups.Count; i++)
        {
            try
            {
                // A new pooled item also gets a matching EntryGroupInfo, which keeps groupLastInfo
                // indexed like instanciatedGroupItem.
                if (i >= instanciatedGroupItem.Count)
                {
                    var instance = Object.Instantiate(groupItemPrefab, groupListHolder).GetComponent<WorkerGuideGroupItemUI>();
                    instanciatedGroupItem.Add(instance);
                    groupLastInfo.Add(new EntryGroupInfo());
                }
                instanciatedGroupItem[i].gameObject.SetActive(true);
                instanciatedGroupItem[i].Init(SingletonNoEdit<WorkerGuideManager>.singleton.data.entriesGroups[i], this);
            }
            catch (System.Exception e)
            {
                MagicDebug.DebugLogError(e);
            }
        }
    }
    void FillEntries(WorkerGuideGroupItemUI group)
    {
        for (int i = 0; i < instanciatedEntryItem.Count; i++)
        {
            instanciatedEntryItem[i].Reset();
            instanciatedEntryItem[i].gameObject.SetActive(false);
        }
        // Holds the first initialized entry's sizeDelta.y, which is used as the height of every
        // entry when sizing the content.
        float sizeX = -1;
        for (int i = 0; i < group.associatedGroup.entries.Count; i++)
        {
            try
            {
                if (i >= instanciatedEntryItem.Count)
                {
                    var instance = Object.Instantiate(entryItemPrefab, itemListHolder).GetComponent<WorkerGuideEntryItemUI>();
                    instanciatedEntryItem.Add(instance);
                }
                instanciatedEntryItem[i].gameObject.SetActive(true);
                instanciatedEntryItem[i].Init(group.associatedGroup.entries[i], this);
                if (sizeX == -1)
                {
                    sizeX = instanciatedEntryItem[i].GetComponent<RectTransform>().sizeDelta.y;
                }
            }
            catch (System.Exception e)
            {
                MagicDebug.DebugLogError(e);
            }
        }
        // Resets the list to the top. Example: offset 60 and 8 entries of height 75 give a content
        // height of 60 + 600 = 660.
        entriesScrollRect.verticalNormalizedPosition = 1f;
        entriesScrollRect.content.sizeDelta = new Vector2(entriesScrollRect.content.sizeDelta.x, entriesListScrollOffset + (group.associatedGroup.entries.Count * sizeX));
    }

    void FillEntryInfo(WorkerGuideEntryItemUI entry)
    {
        itemText.Term = entry.associatedEntry.IGEntryTitle;
        itemsDescription[0].text.Term = entry.associatedEntry.IGEntryDescription;
        // Set by the first additional description that is in range but not unlocked. Only that
        // first one writes the progress and unlock hint into moreText.
        bool first = false;
        for (int i = 1; i < itemsDescription.Count; i++)
        {
            // Slots past the entry's additionalDescription array fall through and are hidden.
            if (i-1 < entry.associatedEntry.additionalDescription.Length)
            {
                itemsDescription[i].text.Term = entry.associatedEntry.additionalDescription[i-1].IGEntryDescription;
                // An unlocked description shows its text and spacer, then skips the hiding code
                // below.
                if (i-1 < entry.associatedEntry.AssociatedSaveData.additionalUnlock.Count && entry.associatedEntry.IsAdditionalInfoUnlock(i-1))
                {
                    itemsDescription[i].text.gameObject.SetActive(true);
                    if (itemsDescription[i].interTextSpace)
                        itemsDescription[i].interTextSpace.SetActive(true);

                    continue;
                }
                else if (!first)
                {
                    // Example: 2 of 3 additional descriptions unlocked gives
                    // GetAdditionalUnlockCount 3 and total 3+1, so the text reads "3/4 - ". The
                    // main description is counted on both sides.
                    string text = string.Format("{0}/{1} - ",  GetAdditionalUnlockCount(entry), entry.associatedEntry.additionalDescription.Length + 1);
                    string unlockText = "";
                    // If the lock key lookup throws, the hint just ends after the localized title.
                    try
                    {
                        unlockText = SingletonNoEdit<WorkerGuideManager>.singleton.GetQuestContractLockKey(entry.associatedEntry.additionalDescription[i - 1].lockedQuest);
                    }
                    catch { }
                    string unlockTextTitle = I2.Loc.LocalizationManager.GetTermTranslation(moreTextUnlockTerm, true, 0, true, false, null, null) + " : ";
                    moreText.SetText(text + unlockTextTitle + unlockText);
                }
                first = true;
            }
            itemsDescription[i].text.gameObject.SetActive(false);
            if (itemsDescription[i].interTextSpace)
                itemsDescription[i].interTextSpace.SetActive(false);
        }
        // moreText is shown only if some additional description is still locked.
        moreText.gameObject.SetActive(first);

        // Removes the previous entry's picture before starting the new load.
        foreach (Transform child in itemImageContainer.transform)
        {
            Object.Destroy(child.gameObject);
        }

        try
        {
            // The callback compares this captured value with imageLoadVersion and with
            // currentDisplayedEntry. An instance from a load that finishes after another entry was
            // chosen is destroyed at once.
            int loadVersion = ++imageLoadVersion;
            var handle = Addressables.LoadAssetAsync<GameObject>(entry.associatedEntry.spriteAsset.RuntimeKey);
            handle.Completed += (AsyncOperationHandle<GameObject> prefabAsyncOperation) =>
            {
                if (!prefabAsyncOperation.IsDone && prefabAsyncOperation.Status != AsyncOperationStatus.Succeeded)
                {
                    return;
                }

                try
                {
                    if (prefabAsyncOperation.Result != null)
                    {
                        GameObject instance = GameObject.Instantiate(prefabAsyncOperation.Result, itemImageContainer.transform);

                        if (instance != null && (currentDisplayedEntry != entry || loadVersion != imageLoadVersion))
                        {
                            GameObject.Destroy(instance);
                            return;
                        }
                        if (instance != null)
                        {
                            // The new picture gets the entry's offset and a uniform scale.
                            instantiateSpriteAsset = (instance.transform as RectTransform);
                            instantiateSpriteAsset.anchoredPosition = entry.associatedEntry.spriteOffset;
                            instantiateSpriteAsset.localScale = new Vector3(entry.associatedEntry.spriteScale, entry.associatedEntry.spriteScale, entry.associatedEntry.spriteScale);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    MagicDebug.DebugLogError(e);
                } 
            };
        }catch(System.Exception e)
        {
            MagicDebug.DebugLogError(e);
        }
    }

    /// <summary>
    /// Starts at 1 for the main description, then adds one for each unlocked additional
    /// description. It returns 0 for null.
    /// </summary>
    public int GetAdditionalUnlockCount(WorkerGuideEntryItemUI entry)
    {
        if (entry == null)
            return 0;

        int res = 1;
        for (int i = 0; i < entry.associatedEntry.AssociatedSaveData.additionalUnlock.Count; i++)
        {
            if (entry.associatedEntry.IsAdditionalInfoUnlock(i))
                res++;
        }
        return res;
    }

    /// <summary>
    /// Returns false if the group is already displayed. Otherwise it records the outgoing group's
    /// entry index, refills the entry items and restores or picks an entry.
    /// </summary>
    public bool SelectGroup(WorkerGuideGroupItemUI group)
    {
        if (currentDisplayedGroup == group)
            return false;
        int groupIndex = -1;
        // The saved index is a position in instanciatedEntryItem, which is still the outgoing
        // group's list because FillEntries has not run yet. It is -1 if no entry was displayed.
        if (currentDisplayedGroup)
        {
            currentDisplayedGroup.UnSelect();
            groupIndex = instanciatedGroupItem.FindIndex(x => x == currentDisplayedGroup);
            groupLastInfo[groupIndex].entryIndex = instanciatedEntryItem.FindIndex(x => x == currentDisplayedEntry);
        }
        currentDisplayedGroup = group;
        FillEntries(currentDisplayedGroup);
        // Cleared after the refill, so restoring an entry counts as a change in SelectEntry.
        currentDisplayedEntry = null;
        groupIndex = instanciatedGroupItem.FindIndex(x => x == currentDisplayedGroup);
        // A restored entry is reselected instantly. Otherwise the first unlocked entry is chosen.
        if (groupLastInfo[groupIndex].entryIndex != -1)
        {
            instanciatedEntryItem[groupLastInfo[groupIndex].entryIndex].SelectItem(true);
            scrollTarget = -1f;
        }
        else
        {
            scrollTarget = -1f;
            SelectFirstEntry();
        }
        entriesAnimator.SetTrigger("Change");
        entryInfoAnimator.SetTrigger("Change");

        return true;
    }
    /// <summary>
    /// Returns false when the entry is already displayed. Otherwise it fills the detail panel, asks
    /// for a focus scroll and marks the entry as seen.
    /// </summary>
    public bool SelectEntry(WorkerGuideEntryItemUI entry, bool instant)
    {
        if (currentDisplayedEntry == entry)
            return false;
        if (currentDisplayedEntry)
        {
            currentDisplayedEntry.UnSelect();
        }
        currentDisplayedEntry = entry;
        FillEntryInfo(currentDisplayedEntry);
        FocusOnEntry(currentDisplayedEntry, instant);

    
        entryInfoAnimator.SetTrigger("Change");
        // The description view jumps back to the top with any ease target and drag velocity
        // cleared.
        descScrollTarget = -1;
        descriptionScrollRect.verticalNormalizedPosition = 1;
        descriptionScrollRect.velocity = Vector2.zero;
        currentDisplayedEntry.associatedEntry.AlreadySeen = true;

        return true;
    }

    /// <summary>
    /// The scroll itself waits until LateUpdate. The layout is rebuilt now so that entry positions
    /// are current by then.
    /// </summary>
    void FocusOnEntry(WorkerGuideEntryItemUI entry, bool instant)
    {
        entryToFocus = entry;
        needToFocusOnEntry = true;
        needToFocusinstant = instant;
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(entriesScrollRect.content.transform as RectTransform);
    }
    public void LateUpdate()
    {
        if(needToFocusOnEntry && entryToFocus != null)
        {
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(entriesScrollRect.content.transform as RectTransform);
            if (entriesScrollRect.viewport.rect.height < entriesScrollRect.content.rect.height)
            {
                // Converts the normalized position (1 is top) into a distance from the content
                // top. Example: content 1000, viewport 400, position 0.5 gives a visible span of
                // 300 to 700.
                float currentViewportWorldPos = (1 - entriesScrollRect.verticalNormalizedPosition) * (entriesScrollRect.content.rect.height - entriesScrollRect.viewport.rect.height);
                float viewMaxPos = currentViewportWorldPos + entriesScrollRect.viewport.rect.height;

                // Takes the negated localPosition.y as the entry's centre distance from the top,
                // and clamps half-heights to the content. Example: y −750 and height 75 give 712.5
                // to 787.5.
                float entryPos = entryToFocus.rectTransform.localPosition.y * -1;
                float entryMax = Mathf.Min(entryPos + entryToFocus.rectTransform.rect.height/2, entriesScrollRect.content.rect.height);
                float entryMin = Mathf.Max(entryPos - entryToFocus.rectTransform.rect.height / 2, 0);

                if (entryMax > viewMaxPos)
                {
                    // Scrolls just enough to bring the entry's bottom into view. Example: 0.5 −
                    // 87.5/600 ≈ 0.354. The branch below aligns the entry's top in the same way.
                    scrollTarget = entriesScrollRect.verticalNormalizedPosition - ((entryMax - viewMaxPos) / (entriesScrollRect.content.rect.height - entriesScrollRect.viewport.rect.height));
                }
                else if(entryMin < currentViewportWorldPos)
                {
                    scrollTarget = entriesScrollRect.verticalNormalizedPosition - ((entryMin - currentViewportWorldPos) / (entriesScrollRect.content.rect.height - entriesScrollRect.viewport.rect.height));
                }

                // For an instant focus the view jumps. Otherwise Update eases toward scrollTarget.
                if (needToFocusinstant && scrollTarget != -1)
                {
                    entriesScrollRect.verticalNormalizedPosition = scrollTarget;
                }
            }
            needToFocusOnEntry = false;
            entryToFocus = null;
        }
    }

    public void DebugSpeed(float speed = 800)
    {
        // Adds upward velocity, which also cancels any eased scrollTarget in the next Update.
        entriesScrollRect.velocity += Vector2.up * speed;
    }
}
