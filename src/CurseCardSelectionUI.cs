/*
 * Runs a two-stage curse card picker: the player first picks one bonus card, then one or more
 * danger cards tied to that bonus node. SetUpPanel lays out the bonus cards and locks input, and
 * Update counts reEnableTimer down before unlocking input, focusing the middle card and showing
 * the reroll or remover counter. The card callbacks OnSelectCard, OnChooseCard and OnChooseCardEnd
 * move State from SelectBonus to SelectDanger, repeating the danger stage while leftDangerToChoose
 * stays positive and danger nodes remain, and finally to CloseWindow, which closes through
 * Cursetree. Rerolls and removers spend player collectibles and rebuild card visuals in place.
 * Cursetree must be assigned before SetUpPanel runs or CanQuitMenu is read.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Magic.UI;
using Magic.Helpers;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CurseCardSelectionUI : UIModule
{
    /// <summary>
    /// Picker stages; CloseWindow means the next OnChooseCardEnd closes the panel instead of
    /// showing more cards.
    /// </summary>
    public enum ECardSelectionState
    {
        SelectBonus,
        SelectDanger,
        CloseWindow
    }

    /// <summary>
    /// Bonus card slots; SetUpPanel activates the first currentBonusNodes.Count of them, so the
    /// array needs at least that many entries.
    /// </summary>
    public CurseCardUI[] allCards;
    /// <summary>
    /// Danger card slots; LaunchDangerCurseSelection activates only the first
    /// currentDangerNodes.Count.
    /// </summary>
    public CurseCardUI[] allDangerCards;
    public Animator animator;

    public Localize titleLocalize;
    [I2Term]
    public string chooseBonusTerm;
    [I2Term]
    public string chooseDangerTerm;

    [Collectible] public int curseRerollCollectibleType;
    [Collectible] public int curseRemoverCollectibleType;

    public Image bonusBackground;

    /// <summary>
    /// Card last reported by OnSelectCard; reroll and remover both act on this card.
    /// </summary>
    CurseCardUI currentSelectedCard;

    public List<CurseCardUI> currentCards {get; private set;} = new List<CurseCardUI>();

    /// <summary>
    /// Spacing between card centres; maxFullSize caps the total spread, e.g. 4 cards give 3*300 =
    /// 900 wide, placed at -450, -150, 150, 450, while 7 cards would need 1800, are capped to 1500
    /// and step by 250.
    /// </summary>
    public float cardSize = 300;
    public float maxFullSize = 1500;

    public float beginMoveOffsetDuration = 0.5f;
    public float enableInputOffsetDuration = 0.5f;
    public float fadeSpeed = 10;
    public float fadeBackgroundColorSpeed = 1;

    public CanvasGroup inputCanvas;
    public GameObject cancelInput;
    public float inputFadeDuration = 0.2f;

    public TextMeshProUGUI rerollCount;
    public TextMeshProUGUI removerCount;
    public TextMeshProUGUI leftPenaltyCount;
    public GameObject curseRerollGo;
    public GameObject curseRemoverGo;
    public GameObject leftPenaltyGo;
    [I2Term]
    public string leftPenaltyTerm;
    
    public GameAction[] onCardSelectionChange;
    public GameAction[] displayCurseAction;
    public GameAction[] validateCurse;
    public GameAction[] displayDangeCurseAction;
    public GameAction[] validateDangerCurse;
    public GameAction[] onMenuClose;
    public GameAction[] onCardReroll;
    
    /// <summary>
    /// Cards laid out in the current stage; used to find the middle card and to loop HideCard and
    /// InMove.
    /// </summary>
    private int cardCount = 0;

    /// <summary>
    /// Danger picks still required; set in SetUpPanel from playerMinDangerTakeHandle and
    /// decremented on each danger choice.
    /// </summary>
    private int leftDangerToChoose = 0;

    /// <summary>
    /// True for the first danger pick after a bonus, which writes into the bonus node's own danger
    /// fields; later picks append to additionalDanger instead.
    /// </summary>
    private bool firstDangerChoice = false;

    /// <summary>
    /// Passed to CloseCurseCardPanel so the tree knows a danger stage took place.
    /// </summary>
    private bool hasSelectDangerCurse = false;

    private bool removerAvailable;
    private bool rerollAvailable;

    /// <summary>
    /// Unscaled seconds until Update lifts InputDisable; at zero no countdown runs, so input stays
    /// locked until something else clears it, as RerollEnd does.
    /// </summary>
    private float reEnableTimer;

    /// <summary>
    /// Cancelling is only allowed during the bonus stage and when the tree itself allows quitting.
    /// </summary>
    public bool CanQuitMenu => Cursetree.CanQuit && State == ECardSelectionState.SelectBonus;
    
    public bool InputDisable { get; private set; }
    /// <summary>
    /// True while the tree-view button is held; reroll and remover are ignored then.
    /// </summary>
    public bool ShowTree { get; private set; }

    public CursesTreeUI Cursetree { get; set; }

    private List<CursesManager.CurseTreeNode> currentBonusNodes;
    private List<CursesManager.CurseTreeNode> currentDangerNodes;

    public CursesManager.CurseTreeNode SelectedBonusNode { get; private set; }

    /// <summary>
    /// Depth of the chosen bonus node, or -1 while no bonus has been chosen.
    /// </summary>
    public int DangerCursesDepth { get; private set; } = -1;

    public ECardSelectionState State { get; private set; } = ECardSelectionState.SelectBonus;

    private Color lastBackgroundColor = Color.white;
    private Color targetBackgroundColor = Color.white;
    
    /// <summary>
    /// Resets the stage so the next activation starts from bonus selection.
    /// </summary>
    public void OnDisable()
    {
        State = ECardSelectionState.SelectBonus;
        DangerCursesDepth = -1;
    }

    void Update()
    {
        // The background keeps easing every frame, even while input is locked.
        UpdateBackgroundColor();

        if (InputDisable)
        {
            // Unscaled time keeps the countdown running when the time scale is zero.
            if (reEnableTimer > 0)
            {
                reEnableTimer -= Time.unscaledDeltaTime;
                if (reEnableTimer <= 0)
                {
                    reEnableTimer = 0;
                    InputDisable = false;
                    
                    EventSystem.current.SetSelectedGameObject(null);
                    switch (State)
                    {
                        case ECardSelectionState.SelectBonus:
                            // Focuses the middle card: (cardCount - 1) / 2 truncates, so 4 cards
                            // give index 1 and 5 cards give index 2.
                            EventSystem.current.SetSelectedGameObject(allCards[(int)((cardCount - 1) / 2f)].gameObject);
                            InitCurseReroll();
                            break;
                        case ECardSelectionState.SelectDanger:
                            EventSystem.current.SetSelectedGameObject(allDangerCards[(int)((cardCount - 1) / 2f)].gameObject);
                            InitCurseRemover();
                            InitCursePenaltyLeft();
                            break;
                    }
                }
            }
            // While locked, none of the tree, reroll or cancel buttons is read.
            return;
        }

        // Holding the tree button eases the panel towards transparent so the tree behind shows;
        // Lerp with delta*fadeSpeed gives an exponential ease back and forth.
        if (ReInput.players.Players[0].GetButton(RewiredActions.UIYmenu))
        {
            ShowTree = true;
            CanvasGroup.alpha = Mathf.Lerp(CanvasGroup.alpha, 0, Time.unscaledDeltaTime * fadeSpeed);
        }
        else
        {
            ShowTree = false;
            CanvasGroup.alpha = Mathf.Lerp(CanvasGroup.alpha, 1f, Time.unscaledDeltaTime * fadeSpeed);
        }

        // One button serves both stages: reroll during bonus selection, remover during danger
        // selection.
        if (ReInput.players.Players[0].GetButtonDown(RewiredActions.UIXmenu))
        {
            if (State == ECardSelectionState.SelectBonus && rerollAvailable)
            {
                RerollSelectedCurse();
            }

            if (State == ECardSelectionState.SelectDanger && removerAvailable)
            {
                RemoveSelectedDanger();
            }
        }

        if (CanQuitMenu && ReInput.players.Players[0].GetButtonDown(RewiredActions.UICancel))
        {
            onMenuClose?.Execute(this);
            Cursetree.CloseCurseCardPanel(false, true);
        }
    }

    /// <summary>
    /// Sets interactable on every slot of both arrays, active or not.
    /// </summary>
    private void EnableButton(bool enable)
    {
        for (int i = 0; i < allCards.Length; i++)
        {
            allCards[i].button.interactable = enable;
        }

        for (int i = 0; i < allDangerCards.Length; i++)
        {
            allDangerCards[i].button.interactable = enable;
        }
    }

    /// <summary>
    /// Turned off while a reroll animates and back on in RerollEnd.
    /// </summary>
    private void EnableNavigation(bool enable)
    {
        for (int i = 0; i < allCards.Length; i++)
        {
            allCards[i].EnableNavigation(enable);
        }

        for (int i = 0; i < allDangerCards.Length; i++)
        {
            allDangerCards[i].EnableNavigation(enable);
        }
    }

    /// <summary>
    /// The title is reset to the bonus prompt on every display.
    /// </summary>
    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        titleLocalize.Term = chooseBonusTerm;
    }

    /// <summary>
    /// Starts a new bonus stage; the caller's list is kept and sorted in place, and its count must
    /// not exceed allCards.Length.
    /// </summary>
    public void SetUpPanel(List<CursesManager.CurseTreeNode> bonusNodes)
    {
        InputDisable = true;
        State = ECardSelectionState.SelectBonus;
        DangerCursesDepth = -1;
        // Keeps any reroll history already stored on the tree and creates one only when none
        // exists.
        if (Cursetree.LastRerollInfo == null)
        {
            Cursetree.LastRerollInfo = new CursesList.CurseRerollInfo();
        }
        currentSelectedCard = null;
        hasSelectDangerCurse = false;
        currentBonusNodes = bonusNodes;
        currentBonusNodes.Sort(SortByLevel);

        // Every slot is hidden first so slots left over from an earlier, larger layout do not stay
        // visible.
        for (int i = 0; i < allCards.Length; i++)
        {
            allCards[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < allDangerCards.Length; i++)
        {
            allDangerCards[i].gameObject.SetActive(false);
        }

        // Cards are centred on zero: beginPoint starts at minus half the width and advances by
        // width divided by gaps.
        float totalSize = Mathf.Min(maxFullSize, (currentBonusNodes.Count - 1) * cardSize);
        float beginPoint = -(totalSize / 2);
        float offSetBetween = totalSize / (currentBonusNodes.Count - 1);
        cardCount = currentBonusNodes.Count;
        for (int i = 0; i < currentBonusNodes.Count; i++)
        {
            allCards[i].gameObject.SetActive(true);
            allCards[i].InitCard(i, currentBonusNodes[i], this, beginPoint, CursesManager.CurseTreeNode.CurseType.Bonus);
            beginPoint += offSetBetween;
        }
        displayCurseAction?.Execute(this);

        // The reroll icon stays hidden until the input countdown ends and InitCurseReroll decides.
        curseRerollGo.SetActive(false);
        rerollAvailable = PlayerData.instance.GetCollectibleCount(0, curseRerollCollectibleType) > 0;

        cancelInput?.SetActive(CanQuitMenu);

        inputCanvas.alpha = 1;
        Cursetree.UpdateTreeVisual();
        UpdateCollectibleCounter();
        // Input unlock and card movement use separate delays, so cards may start moving before or
        // after input opens.
        reEnableTimer = enableInputOffsetDuration;
        // Marks the laid-out cards as moving only after beginMoveOffsetDuration has passed.
        MagicUtility.RunAfter(()=>
        {
            for (int i = 0; i < cardCount; i++)
            {
                allCards[i].InMove = true;
            }
        }, beginMoveOffsetDuration);
        
        // Setting the colour directly avoids a fade from whatever colour the previous session
        // left.
        targetBackgroundColor = Color.white;
        bonusBackground.color = targetBackgroundColor;
        bonusBackground.enabled = true;
        
        // Required danger picks come from the handle, evaluated for the first player's controller,
        // or null when there is no player.
        leftDangerToChoose = SingletonMagic<CursesManager>.singleton.generationSettings.playerMinDangerTakeHandle.GetValue(PlayerSpawner.GetFirstPlayer()?.controller);
    }

    /// <summary>
    /// Orders nodes by ascending x, and within the same x by descending y, e.g. (1,5), (1,2), (0,3)
    /// become (0,3), (1,5), (1,2).
    /// </summary>
    private int SortByLevel(CursesManager.CurseTreeNode node1, CursesManager.CurseTreeNode node2)
    {
        if (node1.position.x == node2.position.x)
        {
            return node1.position.y < node2.position.y ? 1 : -1;
        }
        else
        {
            return node1.position.x > node2.position.x ? 1 : -1;
        }
    }

    /// <summary>
    /// Lays out danger cards centred on zero without the maxFullSize cap, e.g. 3 nodes at 300 sit
    /// at -300, 0, 300; slot activation is left to LaunchDangerCurseSelection.
    /// </summary>
    public void SetUpDangerCurse()
    {
        State = ECardSelectionState.SelectDanger;
        hasSelectDangerCurse = true;
        float beginPoint = -((currentDangerNodes.Count - 1) * cardSize / 2);
        for (int i = 0; i < currentDangerNodes.Count; i++)
        {
            allDangerCards[i].InitCard(i, currentDangerNodes[i], this, beginPoint, CursesManager.CurseTreeNode.CurseType.Danger);
            beginPoint += cardSize;
        }

        removerAvailable = PlayerData.instance.GetCollectibleCount(0, curseRemoverCollectibleType) > 0;
    }

    /// <summary>
    /// Called from OnChooseCardEnd after a choice animation ends; it shows the danger slots and
    /// re-arms the input countdown.
    /// </summary>
    private void LaunchDangerCurseSelection()
    {
        InputDisable = true;
        MagicAnimation.CrossFadeAlphaCanvasGroup(this, inputCanvas, 1, inputFadeDuration);
        cancelInput?.SetActive(CanQuitMenu);

        cardCount = currentDangerNodes.Count;
        // Hides only the bonus slots used in the bonus stage.
        for (int i = 0; i < currentBonusNodes.Count; i++)
        {
            allCards[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < allDangerCards.Length; i++)
        {
            allDangerCards[i].gameObject.SetActive(i < currentDangerNodes.Count);
        }

        titleLocalize.Term = chooseDangerTerm;
        animator.SetTrigger("Danger");
        
        displayDangeCurseAction?.Execute(this);

        // The previous stage's selection is cleared so OnSelectCard does not unhighlight through a
        // stale card index.
        if (currentSelectedCard)
        {
            currentSelectedCard.UnselectCard();
        }
        currentSelectedCard = null;

        curseRemoverGo.SetActive(false);
        leftPenaltyGo.SetActive(false);
        reEnableTimer = enableInputOffsetDuration;
        MagicUtility.RunAfter(()=>
        {
            for (int i = 0; i < cardCount; i++)
            {
                allDangerCards[i].InMove = true;
            }
        }, beginMoveOffsetDuration);
    }

    /// <summary>
    /// In the danger stage the tree highlight stays on the chosen bonus node rather than on any
    /// danger card.
    /// </summary>
    internal void OnSelectCard(CurseCardUI selectedCard)
    {
        if (currentSelectedCard != null && currentSelectedCard != selectedCard)
        {
            currentSelectedCard.UnselectCard();
            onCardSelectionChange?.Execute(this);
            if (State == ECardSelectionState.SelectBonus)
            {
                Cursetree.UnHighlightCurseItem(currentBonusNodes[currentSelectedCard.CardIndex]);
            }
            else if(State == ECardSelectionState.SelectDanger)
            {
                Cursetree.UnHighlightCurseItem(SelectedBonusNode);
            }
        }
        
        currentSelectedCard = selectedCard;
        if (State == ECardSelectionState.SelectBonus)
        {
            Cursetree.HighlightCurseItem(currentBonusNodes[currentSelectedCard.CardIndex]);
        } else if (State == ECardSelectionState.SelectDanger)
        {
            Cursetree.HighlightCurseItem(SelectedBonusNode);
        }
    }

    /// <summary>
    /// Locks input and applies a choice; the matching OnChooseCardEnd later moves on based on the
    /// State left here.
    /// </summary>
    internal void OnChooseCard(CurseCardUI choosedCard)
    {
        InputDisable = true;
        CanvasGroup.alpha = 1;
        SingletonMagic<CursesManager>.singleton.ShouldDrawNewCurses = true;
        switch (State)
        {
            case ECardSelectionState.SelectBonus:
                animator.SetTrigger("Choose");
                // The bonus node is stored so the danger picks can be attached to it.
                SelectedBonusNode = currentBonusNodes[choosedCard.CardIndex];
                validateCurse?.Execute(this);
                for (int i = 0; i < cardCount; i++)
                {
                    allCards[i].HideCard();
                }
                
                MagicAnimation.CrossFadeAlphaCanvasGroup(this, inputCanvas, 0, inputFadeDuration);
                DangerCursesDepth = currentBonusNodes[choosedCard.CardIndex].depth;
                // Danger options are fetched for the chosen node; their count decides whether a
                // danger stage follows.
                currentDangerNodes = SingletonMagic<CursesManager>.singleton.GetDangerNodesForNode(currentBonusNodes[choosedCard.CardIndex]);
                curseRerollGo.SetActive(false);
                if (currentDangerNodes.Count > 0)
                {
                    firstDangerChoice = true;
                    SetUpDangerCurse();
                }
                else
                {
                    // With no danger options the panel closes next, and hasSelectDangerCurse stays
                    // false.
                    State = ECardSelectionState.CloseWindow;
                }
                Cursetree.UnlockCardCurse(SelectedBonusNode, CursesManager.CurseTreeNode.CurseType.Bonus);

                for (int i = 0; i < currentBonusNodes.Count; i++)
                {
                    Cursetree.UnHighlightCurseItem(currentBonusNodes[i]);
                }
                break;
            case ECardSelectionState.SelectDanger:
                animator.SetTrigger("Choose");
                // The first pick overwrites the bonus node's danger fields; each later pick
                // becomes an extra DangerInfo entry.
                if (firstDangerChoice)
                {
                    SelectedBonusNode.dangerDescriptor = currentDangerNodes[choosedCard.CardIndex].dangerDescriptor;
                    SelectedBonusNode.isNullify = currentDangerNodes[choosedCard.CardIndex].isNullify;
                }
                else
                {
                    CursesManager.CurseTreeNode.DangerInfo dangerInfo =
                        new CursesManager.CurseTreeNode.DangerInfo();
                    dangerInfo.dangerDescriptor = currentDangerNodes[choosedCard.CardIndex].dangerDescriptor;
                    dangerInfo.isNullify = currentDangerNodes[choosedCard.CardIndex].isNullify;
                    SelectedBonusNode.additionalDanger.Add(dangerInfo);
                }
                validateDangerCurse?.Execute(this);
                for (int i = 0; i < cardCount; i++)
                {
                    allDangerCards[i].HideCard();
                }

                curseRemoverGo.SetActive(false);
                leftPenaltyGo.SetActive(false);

                // Removing the chosen node shifts later indices down; SetUpDangerCurse reassigns
                // card indices before the next round.
                currentDangerNodes.RemoveAt(choosedCard.CardIndex);
                MagicAnimation.CrossFadeAlphaCanvasGroup(this, inputCanvas, 0, inputFadeDuration);
                // E.g. 2 required picks and 3 options: after one pick, 1 required and 2 options
                // remain, so another round runs; after the second, the count hits 0 and the window
                // closes.
                leftDangerToChoose--;
                // Closes once the required count is reached or no penalty is left to offer.
                if (leftDangerToChoose <= 0 || currentDangerNodes.Count == 0)
                {
                    Cursetree.UnlockCardCurse(SelectedBonusNode, CursesManager.CurseTreeNode.CurseType.Danger);
                    Cursetree.UnHighlightCurseItem(SelectedBonusNode);
                    State = ECardSelectionState.CloseWindow;
                }
                else
                {
                    // Clearing the flag makes OnChooseCardEnd rebuild the danger cards from the
                    // shortened list.
                    firstDangerChoice = false;
                    bonusBackground.enabled = false;
                }
                break;
        }
    }

    /// <summary>
    /// Runs when a choice animation ends and continues from the State set in OnChooseCard.
    /// </summary>
    internal void OnChooseCardEnd(CurseCardUI choosedCard)
    {
        switch (State)
        {
            case ECardSelectionState.SelectBonus:
                HideUI();
                break;
            case ECardSelectionState.SelectDanger:
                // After the first pick, SetUpDangerCurse has already run in OnChooseCard, so only
                // later rounds rebuild the layout here.
                if (!firstDangerChoice)
                {
                    SetUpDangerCurse();
                }

                LaunchDangerCurseSelection();
                break;
            case ECardSelectionState.CloseWindow:
                onMenuClose?.Execute(this);
                Cursetree.CloseCurseCardPanel(hasSelectDangerCurse, false);
                break;
        }
    }

    private void UpdateCollectibleCounter()
    {
        // Counts are read for player index 0, matching where collectibles are spent.
        rerollCount.SetText(PlayerData.instance.GetCollectibleCount(0, curseRerollCollectibleType).ToString());
        removerCount.SetText(PlayerData.instance.GetCollectibleCount(0, curseRemoverCollectibleType).ToString());
    }

    private void UpdateBackgroundColor()
    {
        // Exponential ease towards the target colour, independent of the time scale.
        bonusBackground.color = Color.Lerp(bonusBackground.color, targetBackgroundColor, Time.unscaledDeltaTime * fadeBackgroundColorSpeed);
    }

    /// <summary>
    /// Only moves the target; Update performs the fade.
    /// </summary>
    public void ChangeBackgroundColor(Color backGroundColor)
    {
        if (backGroundColor == targetBackgroundColor)
            return;
        targetBackgroundColor = backGroundColor;
    }

    /// <summary>
    /// Spends one reroll, rerolls the selected bonus node in the manager, records the new
    /// descriptor in the tree's history under the card's node index, and keeps input locked until
    /// RerollEnd.
    /// </summary>
    private void RerollSelectedCurse()
    {
        if (InputDisable || ShowTree)
            return;
        EnableNavigation(false);
        PlayerData.instance.SpendCollectible(0, curseRerollCollectibleType, 1);
        rerollAvailable = PlayerData.instance.GetCollectibleCount(0, curseRerollCollectibleType) > 0;
        // This is only reached in the bonus stage, so the second argument is false here.
        SingletonMagic<CursesManager>.singleton.RerollCurseForNode(currentBonusNodes[currentSelectedCard.CardIndex], State == ECardSelectionState.SelectDanger);
        Cursetree.LastRerollInfo.AddReroll(currentSelectedCard.AssociatedNode.nodeIndex, currentBonusNodes[currentSelectedCard.CardIndex].bonusDescriptor);
        currentSelectedCard.LaunchRerollAnim();
        InputDisable = true;
        onCardReroll?.Execute(this);
        UpdateCollectibleCounter();
    }

    /// <summary>
    /// Rebuilds every bonus card at offset 0 from the possibly rerolled nodes; the final false is
    /// passed through to InitCard.
    /// </summary>
    public void RerollUpdateVisual()
    {

        for (int i = 0; i < currentBonusNodes.Count; i++)
        {
            allCards[i].OnDisable();
            allCards[i].InitCard(i, currentBonusNodes[i], this, 0, CursesManager.CurseTreeNode.CurseType.Bonus, false);
            // Re-checks whether the reroll icon stays visible after spending.
            InitCurseReroll();
        }
    }

    /// <summary>
    /// Ends the reroll lock that RerollSelectedCurse set, without any countdown.
    /// </summary>
    public void RerollEnd()
    {
        InputDisable = false;
        EnableNavigation(true);
    }

    /// <summary>
    /// Spends one remover, marks the selected danger node as nullified, rebuilds its card and calls
    /// ChooseCard on it.
    /// </summary>
    private void RemoveSelectedDanger()
    {
        if (InputDisable || ShowTree)
            return;
        PlayerData.instance.SpendCollectible(0, curseRemoverCollectibleType, 1);
        removerAvailable = PlayerData.instance.GetCollectibleCount(0, curseRemoverCollectibleType) > 0;
        currentDangerNodes[currentSelectedCard.CardIndex].isNullify = true;
        curseRemoverGo.SetActive(false);
        leftPenaltyGo.SetActive(false);
        currentSelectedCard.OnDisable();
        currentSelectedCard.InitCard(currentSelectedCard.CardIndex, currentDangerNodes[currentSelectedCard.CardIndex], this, 0, CursesManager.CurseTreeNode.CurseType.Danger, false);
        currentSelectedCard.ChooseCard();
        UpdateCollectibleCounter();
    }

    private void InitCursePenaltyLeft()
    {
        if(State == ECardSelectionState.SelectDanger)
        {
            leftPenaltyGo.SetActive(true);
            // The translated term is used as a format string with the remaining pick count as its
            // argument.
            leftPenaltyCount.SetText(string.Format(LocalizationManager.GetTermTranslation(leftPenaltyTerm), leftDangerToChoose));
        }
        else
        {
            leftPenaltyGo.SetActive(false);
        }
    }

    /// <summary>
    /// Only one counter icon is shown at a time; this one hides the reroll icon.
    /// </summary>
    private void InitCurseRemover()
    {
        curseRerollGo.SetActive(false);
        int nCurseRemoverCollectibleType = PlayerData.instance.GetCollectibleCount(0, curseRemoverCollectibleType);
        curseRemoverGo.SetActive(nCurseRemoverCollectibleType > 0);
    }

    /// <summary>
    /// Mirror of InitCurseRemover for the bonus stage.
    /// </summary>
    private void InitCurseReroll()
    {
        curseRemoverGo.SetActive(false);
        int nCurseRerollCollectibleType = PlayerData.instance.GetCollectibleCount(0, curseRerollCollectibleType);
        curseRerollGo.SetActive(nCurseRerollCollectibleType > 0);
    }
}
