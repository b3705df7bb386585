/*
 * Paged browser for the curse encyclopedia. It has one tab per curse branch plus a final danger
 * tab, and shows each tab eight cards at a time in a four-by-two grid. Awake builds a pool of
 * eight cards once. FillCategory reuses that pool for the chosen category and page, updates the
 * tab highlights, page arrows, page text and found counter, and reselects a card. Update polls
 * input each frame for cancel, tab switching and grid moves, with a cooldown between moves.
 * Stepping off the left or right edge of the grid turns the page and mirrors the highlight to the
 * opposite edge.
 */
using Magic;
using Magic.Helpers;
using Magic.UI;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DeathAP.EffectSystem.Curse;
using DeathAP.EffectSystem.Curse.TreeSystem;
using TMPro;
using I2.Loc;
using System.Linq;

public class EncyclopediaModuleUI : UIModule
{
    public Transform curseFolder;
    public GameObject curseCardPrefab;

    public ScrollRect scrollRect;
    public float vertialScrollSpeed;
    public float scrollLerpSpeed;
    /// <summary>
    /// Seconds of cooldown after each selection move or page turn before the stick is read again.
    /// </summary>
    public float timeBetweenSel = 0.2f;

    public List<EncyclopediaTabUI> tabs;

    public GameObject leftArrow;
    public GameObject rightArrow;
    public TextMeshProUGUI pageText;

    [I2Term]
    public string pageTerm;

    public TextMeshProUGUI foundCountText;

    [I2Term]
    public string foundTerm;

    private List<CurseCardUI> allCards = new List<CurseCardUI>();


    /// <summary>
    /// Tab index into the branch list; a value equal to the branch count means the danger tab.
    /// </summary>
    private int currentCategory = 0;
    private int currentPage = 0;
    /// <summary>
    /// Pool slot 0 to 7: slots 0 to 3 form the top row and slots 4 to 7 the bottom row.
    /// </summary>
    private int currentCardSel = 0;

    /// <summary>
    /// Number of cards filled on the current page, set by FillCategory and used to block moves onto
    /// empty slots.
    /// </summary>
    private int currentPageCard;
    private int currentTotalPage;

    private float scrollTarget;

    private float timerBetweenSel = 0;

    public GameAction[] onOpenMenuActions;
    public GameAction[] onCloseMenuActions;
    public GameAction[] onSwitchItemMenuActions;
    public GameAction[] onSwitchCategoryMenuActions;

    private Coroutine fillCoroutine;

    public override void Awake()
    {
        base.Awake();

        // Eight pooled cards make one full page; FillCategory and the navigation arithmetic all
        // assume this count.
        int i = 8;
        for (int j = 0; j < i; j++)
        {
            GameObject card = Instantiate(curseCardPrefab, curseFolder);
            var curseCardUI = card.GetComponent<CurseCardUI>();
            if (curseCardUI)
            {

                allCards.Add(curseCardUI);
            }
            card.SetActive(false);
        }

        currentCategory = 0;
        currentPage = 0;
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        DAPauseManager.singleton.EnableMenuInputRule();
        // Each opening starts on the first tab and its first page.
        currentCategory = 0;
        currentPage = 0;
        FillCategory(currentCategory, currentPage);
        onOpenMenuActions?.Execute(this);
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);
        DAPauseManager.singleton.EnableMenuInputRule(false);
        onCloseMenuActions?.Execute(this);
    }

    public void Update()
    {
        // Only one action is handled per frame, so grid navigation waits for a frame with no
        // cancel or tab press.
        if (IsCancelInputPressed())
        {
            HideUI();
            return;
        }
        if (IsPreviousInputPressed())
        {
            ChangeToNextTab(false);
            return;
        }
        if (IsNextInputPressed())
        {
            ChangeToNextTab(true);
            return;
        }
        UpdateSelection();
    }

    private void UpdateScroll()
    {
        float vertical = ReInput.players.Players[0].GetAxis((int)GameActionEnum.SelectV);
        float horizontal = ReInput.players.Players[0].GetAxis((int)GameActionEnum.SelectH);


        if (Mathf.Abs(vertical) > 0.5f)
        {
            if (scrollTarget == -1)
                scrollTarget = scrollRect.verticalNormalizedPosition;

            scrollTarget += vertical * (scrollRect.viewport.rect.height / (scrollRect.content.rect.height - scrollRect.viewport.rect.height)) * vertialScrollSpeed * Time.unscaledDeltaTime;

            scrollTarget = Mathf.Clamp(scrollTarget, 0, 1);
        }

        if (scrollTarget != -1 && scrollRect.velocity.y != 0)
        {
            scrollTarget = -1;
        }

        if (scrollTarget != scrollRect.verticalNormalizedPosition && scrollTarget != -1)
        {
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, scrollTarget, Time.unscaledDeltaTime * scrollLerpSpeed);
        }
    }

    private void UpdateSelection()
    {
        // After a move, stick input is ignored until the cooldown runs out.
        if (timerBetweenSel > 0)
        {
            timerBetweenSel -= Time.deltaTime;
            return;
        }

        float vertical = ReInput.players.Players[0].GetAxis((int)GameActionEnum.SelectV);
        float horizontal = ReInput.players.Players[0].GetAxis((int)GameActionEnum.SelectH);

        if (Mathf.Abs(vertical) < 0.5f && Mathf.Abs(horizontal) < 0.5f)
            return;

        // Example: 20 curses give 3 pages, so page index 2 is the last one.
        bool isLastPage = currentPage >= (currentTotalPage - 1);
        if (horizontal >= 0.5f)
        {
            // From slot 3 or 7, moving right turns the page instead of moving the highlight,
            // unless this is the last page.
            if (CurrentCardOnRightBorder())
            {
                if (isLastPage)
                    return;

                ChangePage(true);
                return;
            }

            // On a partial page, the highlight stops at the last filled card.
            if (currentCardSel + 1 >= currentPageCard)
                return;

            ChangeCardSelection(currentCardSel + 1);
        }
        else if (horizontal <= -0.5f)
        {
            if (CurrentCardOnLeftBorder())
            {
                if (currentPage == 0)
                    return;

                ChangePage(false);
                return;
            }
            // Cards fill from slot 0, so the slot to the left is always filled.
            ChangeCardSelection(currentCardSel - 1);
        }
        else if (vertical >= 0.5f)
        {
            // Up works only from the bottom row, for example from slot 6 to slot 2.
            if (currentCardSel <= 3)
                return;

            ChangeCardSelection(currentCardSel - 4);
        }
        else if (vertical <= -0.5f)
        {
            if (currentCardSel > 3)
                return;

            // Down from the top row is blocked when the slot below is empty: on a page with 5
            // cards, slot 1 cannot move down because slot 5 does not exist.
            if (currentCardSel + 4 >= currentPageCard)
                return;

            ChangeCardSelection(currentCardSel + 4);
        }
    }

    private bool CurrentCardOnRightBorder()
    {
        return currentCardSel == 3 || currentCardSel == 7;
    }

    private bool CurrentCardOnLeftBorder()
    {
        return currentCardSel == 0 || currentCardSel == 4;
    }

    private void ChangeCardSelection(int newCardIndex)
    {
        // The old slot is unselected before the index changes, so exactly one card stays
        // highlighted.
        allCards[currentCardSel].UnselectCard();
        currentCardSel = newCardIndex;
        allCards[currentCardSel].SelectCard();
        timerBetweenSel = timeBetweenSel;
        onSwitchItemMenuActions?.Execute(this);
    }

    private void ChangePage(bool next)
    {
        allCards[currentCardSel].UnselectCard();
        currentPage = next ? currentPage + 1 : currentPage - 1;
        // The highlight moves to the opposite edge of the same row: turning right from slot 3
        // lands on slot 0 of the next page.
        if (currentCardSel == 0)
            currentCardSel = 3;
        else if (currentCardSel == 3)
            currentCardSel = 0;
        else if (currentCardSel == 4)
            currentCardSel = 7;
        else if (currentCardSel == 7)
            currentCardSel = 4;

        // FillCategory highlights the new slot, or slot 0 if the new page has fewer cards.
        FillCategory(currentCategory, currentPage);

        timerBetweenSel = timeBetweenSel;
        onSwitchItemMenuActions?.Execute(this);
    }

    private void ChangeToNextTab(bool next)
    {
        // Tab indices run from 0 up to the branch count. With 3 branches, tabs 0 to 2 are branches
        // and tab 3 is the danger tab.
        if (next && currentCategory != CursesSettings.Instance.currentCursesList.branchesCurses.Count)
        {
            currentCategory++;
            currentPage = 0;
            // The old slot is unselected before the index resets, because FillCategory selects
            // only the new slot.
            allCards[currentCardSel].UnselectCard();
            currentCardSel = 0;
            FillCategory(currentCategory, currentPage, true);
        }
        else if (!next && currentCategory > 0)
        {
            currentCategory--;
            currentPage = 0;
            allCards[currentCardSel].UnselectCard();
            currentCardSel = 0;
            FillCategory(currentCategory, currentPage, true);
        }
    }

    private void SelectTab(int category)
    {
        tabs[category].SetSelected(true);
    }

    private void UnSelectTab(int category)
    {

        tabs[category].SetSelected(false);
    }

    private CursesList.CursesSubGroup GetCursesGroup(int category)
    {
        // Any index past the branch list resolves to the danger group.
        if (category >= CursesSettings.Instance.currentCursesList.branchesCurses.Count)
            return CursesSettings.Instance.currentCursesList.dangerCurses;

        return CursesSettings.Instance.currentCursesList.branchesCurses[category];
    }

    private void FillCategory(int category, int page, bool doSound = false)
    {
        if (fillCoroutine != null)
            StopCoroutine(fillCoroutine);

        //Set tab
        for (int i = 0; i < tabs.Count; ++i)
        {
            // Only the tab whose index matches category is highlighted.
            tabs[i].SetSelected(category == i);
        }

        var currentCurse = GetCursesGroup(category);
        bool isDanger = category >= CursesSettings.Instance.currentCursesList.branchesCurses.Count;

        // Example: page 2 starts at curse 16, so slots 0 to 7 show curses 16 to 23, and slots past
        // the end of the list are hidden.
        int elementOffset = page * 8;

        //Fill Cards
        int currentPageCardCount = 0;

        for (int i = 0; i < allCards.Count; i++)
        {
            // elementOffset advances for every slot, hidden or not, so slot i on page p always
            // maps to curse p*8+i.
            if (elementOffset < currentCurse.bonusCurses.Count)
            {
                // Branch curses pass type 0; danger curses pass the Danger type.
                allCards[i].InitEncyclopediaCard(i, currentCurse.bonusCurses[elementOffset], isDanger ? CursesManager.CurseTreeNode.CurseType.Danger : 0, this);
                allCards[i].gameObject.SetActive(true);
                currentPageCardCount++;
            }
            else
                allCards[i].gameObject.SetActive(false);
            elementOffset++;
        }

        // The found counter covers the whole category, not just the visible page.
        int currentUnlockCount = 0;
        for (int i = 0; i < currentCurse.bonusCurses.Count; i++)
        {
            if (UnlockedItemManager.singleton.IsCurseUnlocked(currentCurse.bonusCurses[i].CurseDescriptorIndex))
                currentUnlockCount++;
        }

        // Each fill puts the scroll view back at the top.
        scrollTarget = 1;
        scrollRect.verticalNormalizedPosition = 1;

        currentPageCard = currentPageCardCount;
        // Example: 17 curses give ceil(17/8) = 3 pages.
        currentTotalPage = Mathf.CeilToInt(currentCurse.bonusCurses.Count / 8.0f);

        // Each arrow shows only when there is a page on that side.
        leftArrow.SetActive(currentPage != 0);
        rightArrow.SetActive(currentPage < (currentTotalPage - 1));

        pageText.text
            = $"{LocalizationManager.GetTermTranslation(pageTerm)} {currentPage + 1}/{currentTotalPage}";
        foundCountText.text = $"{currentUnlockCount}/{currentCurse.bonusCurses.Count} {LocalizationManager.GetTermTranslation(foundTerm)}";
        //Select First to avoid selection bug
        if (currentCardSel >= currentPageCard)
            currentCardSel = 0;

        allCards[currentCardSel].SelectCard();

        // Category sound actions run only for tab switches; page turns run the item-switch actions
        // instead.
        if (doSound)
            onSwitchCategoryMenuActions?.Execute(this);
    }

    IEnumerator FillCategory(CursesList.CursesSubGroup cursesGroup, bool isDanger)
    {
        if (cursesGroup.bonusCurses.Count < 8)
            yield break;

        yield return null;
        for (int i = 8; i < allCards.Count; i++)
        {
            if (i < cursesGroup.bonusCurses.Count)
            {
                allCards[i].InitEncyclopediaCard(i, cursesGroup.bonusCurses[i], isDanger ? CursesManager.CurseTreeNode.CurseType.Danger : 0, this);
                allCards[i].gameObject.SetActive(true);
            }
            else
                allCards[i].gameObject.SetActive(false);

            yield return null;
        }
    }

    private bool IsCancelInputPressed()
    {
        return ReInput.players.GetPlayer(0).GetButtonDown((int)GameActionEnum.CancelMenu);
    }

    private bool IsPreviousInputPressed()
    {
        // Tab inputs are read as button-down presses, so holding a button moves only one tab.
        return ReInput.players.GetPlayer(0).GetButtonDown((int)GameActionEnum.SelectLeftTab);
    }

    private bool IsNextInputPressed()
    {
        return ReInput.players.GetPlayer(0).GetButtonDown((int)GameActionEnum.SelectRightTab);
    }

    internal void OnSelectCard(CurseCardUI obj)
    {

    }
}
