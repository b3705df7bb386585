/*
 * Drives one curse card in two contexts chosen by cardType: a selection screen, where InitCard
 * binds it to a CurseCardSelectionUI, a tree node and a slide-in position, and the encyclopedia,
 * where InitEncyclopediaCard fills it from a descriptor and its lock state. Both fill title,
 * description, icon, rank and rarity. SelectCard and UnselectCard then dispatch to per-context
 * handlers that toggle animator bools, keyword panels and highlight backgrounds. Selection cards
 * report hover, choice and choice-animation end through three Action events, which OnDisable
 * clears, so a re-enabled card must be initialised again to reach its panel.
 */
using Magic.Helpers;
using Magic.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static CursesManager;

public class CurseCardUI : MonoBehaviour
{
    /// <summary>
    /// Picks which handlers SelectCard and UnselectCard run; nothing in this class assigns it, so
    /// it comes from the inspector.
    /// </summary>
    public enum CurseCardType
    {
        CURSE_SELECTION,
        ENCYCLOPEDIA,
    }

    #region InspectorFields
    public CurseCardType cardType;

    public Animator animator;
    public Button button;
    public SelectHighlightElementUI highlightElementUI;

    public Image backgroundSprite;
    public Image gradiantBackgroundSprite;

    public Image iconSprite;
    public I2.Loc.Localize curseTitle;
    public I2.Loc.Localize curseDesc;
    public TMPro.TextMeshProUGUI curseDescText;
    public DAChangeInputAndKeywordInText curseDescKw;
    public TMPro.TextMeshProUGUI rankText;
    [I2Term]
    public string rankTerm;
    public GameObject dangerWarningPanel;

    public RectTransform keywordHolder;

    /// <summary>
    /// Subtracted from the card's panel-local x before the -960 comparison in
    /// SetUpKeywordPanelPosition.
    /// </summary>
    public float keyworldHolderOffset = 285;
    /// <summary>
    /// Magnitude of the keyword holder's anchored x; SetUpKeywordPanelPosition only chooses its
    /// sign.
    /// </summary>
    public float keyworldHolderPosition = 285;
    public float moveSpeed = 10f;
    /// <summary>
    /// Stop distance for the slide in Update, compared squared against sqrMagnitude so no square
    /// root is taken.
    /// </summary>
    public float closeDistance = 0.01f;

    public Action<CurseCardUI> OnCardSelected;
    public Action<CurseCardUI> OnCardChoosed;
    public Action<CurseCardUI> OnCardChoosedEnd;

    public BackGroundColor[] curseBonusCategoryColor;
    public BackGroundColor curseDangerCategoryColor;

    [Serializable]
    public class BackGroundColor
    {
        public Sprite backgroundSprite;
        public Color normal;
    }

    public GameObject[] rarityVisual;

    public GameObject unlockCheck;
    public GameObject contentHolder;

    public GameObject lockVisual;
    public GameObject selectedBackground;

    public KeywordsManagerUI keywordUI;

    public GameObject curseRerollGo;
    public TMPro.TextMeshProUGUI curseRerollText;
    [I2Term]
    public string curseRerollTerm;

    public GameObject curseRemoverGo;
    public TMPro.TextMeshProUGUI curseRemoverText;
    [I2Term]
    public string curseRemoverTerm;

    public KeywordCurseInfoPanelUI[] keywordPanelList;

    /// <summary>
    /// Description cached at init and written back to curseDescText on every selection.
    /// </summary>
    string descriptionText;
    #endregion

    #region Animator Param
    string selectAnimParam = "Selected";
    /// <summary>
    /// Each ID stays 0 until Awake hashes its name, so animator calls made before Awake would
    /// target the wrong parameter.
    /// </summary>
    int selectAnimParamID = 0;

    string hideAnimParam = "Hide";
    int hideAnimParamID = 0;

    string chooseAnimParam = "Choose";
    int chooseAnimParamID = 0;

    string rerollAnimParam = "Reroll";
    int rerollAnimParamID = 0;
    #endregion

    /// <summary>
    /// Pool of keyword panels, rebuilt on every InitCard; each keyword entry of the descriptor
    /// takes one panel from it.
    /// </summary>
    Queue<KeywordCurseInfoPanelUI> availablePanels = new Queue<KeywordCurseInfoPanelUI>();

    /// <summary>
    /// Only InitEncyclopediaCard sets this, and only when lockVisual exists; locked encyclopedia
    /// cards skip the description refresh on selection.
    /// </summary>
    bool isLocked = false;
    // Navigation
    Navigation backupNav;

    public int CardIndex { get; private set; }
    public CurseCardSelectionUI SelectionPanel { get; set; }
    public Vector3 TargetPosition { get; set; }
    public bool InMove { get; set; }
    public CurseTreeNode AssociatedNode { get; private set; }

    // Unity Methods
    #region Unity Methods
    public void Awake()
    {
        selectAnimParamID = Animator.StringToHash(selectAnimParam);
        hideAnimParamID = Animator.StringToHash(hideAnimParam);
        chooseAnimParamID = Animator.StringToHash(chooseAnimParam);
        rerollAnimParamID = Animator.StringToHash(rerollAnimParam);
    }

    public void Update()
    {
        if (InMove)
        {
            // Eases toward the target with unscaled time, so the slide still runs when
            // Time.timeScale is 0. Example: moveSpeed 10 at 0.016 s per frame gives t = 0.16,
            // covering 16% of the remaining gap each frame. The Vector2 result sets local z to 0.
            if ((transform.localPosition - TargetPosition).sqrMagnitude > closeDistance * closeDistance)
            {
                transform.localPosition = Vector2.Lerp(transform.localPosition, TargetPosition, Time.unscaledDeltaTime * moveSpeed);
            }
            else
            {
                // The slide stops within closeDistance of the target and does not snap exactly
                // onto it.
                InMove = false;
            }
        }
    }

    public void OnDisable()
    {
        // Drops every subscriber, including the panel handlers added by InitCard.
        if (OnCardSelected != null)
        {
            OnCardSelected = null;
        }

        if (OnCardChoosed != null)
        {
            OnCardChoosed = null;
        }

        if (OnCardChoosedEnd != null)
        {
            OnCardChoosedEnd = null;
        }
    }
    #endregion

    // Init
    #region Init
    public void InitCard(int cardID, CurseTreeNode node, CurseCardSelectionUI panel, float finalPos, CurseTreeNode.CurseType type, bool reinitPos = true)
    {
        // All three events are unsubscribed from the previous panel before subscribing again.
        if (SelectionPanel)
        {
            OnCardSelected -= SelectionPanel.OnSelectCard;
            OnCardChoosed -= SelectionPanel.OnChooseCard;
            OnCardChoosedEnd -= SelectionPanel.OnChooseCardEnd;
        }

        SelectionPanel = panel;

        OnCardSelected += SelectionPanel.OnSelectCard;
        OnCardChoosed += SelectionPanel.OnChooseCard;
        OnCardChoosedEnd += SelectionPanel.OnChooseCardEnd;
        AssociatedNode = node;

        CursesList.CurseDescriptor associatedDescritor = null;
        // Stored for CardSel_SelectCard, which recolours the panel only for Bonus cards.
        curseType = type;

        // Bonus cards take their branch colour and main descriptor, and show the danger warning
        // when the node itself is Danger; other types read the danger descriptor and leave colour
        // and warning untouched.
        if (type == CurseTreeNode.CurseType.Bonus)
        {
            ChangeColor(AssociatedNode.branchIndex);

            dangerWarningPanel.SetActive(node.curseType == CurseTreeNode.CurseType.Danger);
            associatedDescritor = AssociatedNode.Descriptor;
        }
        else
        {
            associatedDescritor = AssociatedNode.DangerDescriptor;
        }

        curseTitle.Term = associatedDescritor.inGameName;

        descriptionText = associatedDescritor.GetTextDescription();

        curseDescText.SetText(descriptionText);
        keywordUI.ReinitPanels();
        curseDescKw.Refresh(true);

        SingletonMagic<MagicLibCoroutineHandler>.singleton.StartCoroutine(CursesList.LoadCurseIcon(iconSprite, associatedDescritor.iconRef));

        // The rank term is used as a format string, with the descriptor level as argument {0}.
        rankText.SetText(string.Format(I2.Loc.LocalizationManager.GetTermTranslation(rankTerm), associatedDescritor.level));

        // Only the visual whose index equals the rarity stays active; for example rarity 2 enables
        // rarityVisual[2] alone, and a rarity outside the array shows none.
        for (int i = 0; i < rarityVisual.Length; i++)
        {
            rarityVisual[i].SetActive(i == (int)associatedDescritor.rarity);
        }

        if (unlockCheck != null && associatedDescritor != null)
        {
            unlockCheck.SetActive(SingletonNoEdit<UnlockedItemManager>.singleton.IsCurseUnlocked(associatedDescritor.CurseDescriptorIndex));
        }

        CardIndex = cardID;

        // Snaps the card to its local origin and records finalPos as the target x; InMove is
        // cleared, so the card stays put until something sets InMove. With reinitPos false the
        // current position and target are kept.
        if (reinitPos)
        {
            TargetPosition = new Vector3(finalPos,
                                         gameObject.transform.localPosition.y,
                                         gameObject.transform.localPosition.z);
            InMove = false;

            gameObject.transform.localPosition = Vector3.zero;
        }

        // Undoes a Hide left set by an earlier HideCard.
        animator.SetBool(hideAnimParamID, false);

        availablePanels.Clear();
        for (int i = 0; i < keywordPanelList.Length; i++)
        {
            keywordPanelList[i].gameObject.SetActive(false);
            // Contains keeps a panel listed twice in keywordPanelList from entering the pool
            // twice.
            if (!availablePanels.Contains(keywordPanelList[i]))
            {
                availablePanels.Enqueue(keywordPanelList[i]);
            }
        }

        // A null keyword list shows no panels; more keyword entries than pooled panels makes
        // Dequeue throw InvalidOperationException.
        for (int i = 0; associatedDescritor.keywordInfoType != null && i < associatedDescritor.keywordInfoType.Count; i++)
        {
            KeywordCurseInfoPanelUI keywordPanel = availablePanels.Dequeue();
            keywordPanel.gameObject.SetActive(true);
            keywordPanel.Init(associatedDescritor.keywordInfoType[i], associatedDescritor.modifiers, associatedDescritor.statusAndChances);
        }
    }

    public void InitEncyclopediaCard(int cardID, CursesList.CurseDescriptor descriptor, CurseTreeNode.CurseType type, EncyclopediaModuleUI moduleUI)
    {
        // Removing before adding keeps a re-initialised card from calling the same module handler
        // twice.
        if (moduleUI)
            OnCardSelected -= moduleUI.OnSelectCard;

        OnCardSelected += moduleUI.OnSelectCard;

        curseType = type;

        // Without lockVisual the card counts as unlocked and isLocked keeps its previous value.
        bool isUnlock = true;
        if (lockVisual)
        {
            isUnlock = SingletonNoEdit<UnlockedItemManager>.singleton.IsCurseUnlocked(descriptor.CurseDescriptorIndex);
            isLocked = !isUnlock;

            lockVisual.SetActive(!isUnlock);
        }

        // Locked cards keep the title, text, icon and rank from their previous use; only rarity
        // and selection state are refreshed below.
        if (isUnlock)
        {
            contentHolder?.SetActive(true);

            curseTitle.Term = descriptor.inGameName;

            descriptionText = descriptor.GetTextDescription();
            curseDescText.SetText(descriptionText);
            keywordUI.ReinitPanels();
            curseDescKw.Refresh(true);

            SingletonMagic<MagicLibCoroutineHandler>.singleton.StartCoroutine(CursesList.LoadCurseIcon(iconSprite, descriptor.iconRef));

            rankText.SetText(string.Format(I2.Loc.LocalizationManager.GetTermTranslation(rankTerm), descriptor.level));
        }

        for (int i = 0; i < rarityVisual.Length; i++)
        {
            rarityVisual[i].SetActive(i == (int)descriptor.rarity);
        }

        CardIndex = cardID;

        animator.SetBool(hideAnimParamID, false);

        // Clears a highlight left from an earlier selection of this card.
        selectedBackground.SetActive(false);
    }
    #endregion

    // Select Methods
    #region Selection Methods
    /// <summary>
    /// Call by the Animator associated with the button for automated selection.
    /// </summary>
    public void SelectCard()
    {
        switch (cardType)
        {
            case CurseCardType.CURSE_SELECTION:
                CardSel_SelectCard(); break;
            case CurseCardType.ENCYCLOPEDIA:
                Encyclopedia_SelectCard(); break;
        }
    }

    private void CardSel_SelectCard()
    {
        // Selection is ignored with no bound panel or while the panel has input disabled.
        if (SelectionPanel == null || SelectionPanel.InputDisable)
            return;

        animator.SetBool(selectAnimParamID, true);
        OnCardSelected?.Invoke(this);

        // Rebuilds the description and keyword panels before showing them, so the keyword UI
        // matches this card's text.
        SetUpKeywordPanelPosition();
        curseDescText.SetText(descriptionText);
        keywordUI.ReinitPanels();
        curseDescKw.Refresh(true);
        keywordUI.DisplayUI(false);

        if (curseType == CurseTreeNode.CurseType.Bonus)
        {
            SelectionPanel.ChangeBackgroundColor(SingletonMagic<CursesManager>.singleton.generationSettings.branchBackgroundColor[AssociatedNode.branchIndex]);
        }
         
    }

    private void Encyclopedia_SelectCard()
    {
        selectedBackground.SetActive(true);

        // Locked cards get the highlight only, without description or keyword panels.
        if (!isLocked)
        {
            curseDescText.SetText(descriptionText);
            keywordUI.ReinitPanels();
            curseDescKw.Refresh(true);

            keywordUI.DisplayUI(false);
        }
    }

    public void SetUpKeywordPanelPosition()
    {
        // Converts the card position into the panel's local space. Example: local x -800 with
        // offset 285 gives -1085, below -960, so the holder goes to +285; at local x 0 it goes to
        // -285.
        Vector2 selectPos = SelectionPanel.transform.InverseTransformPoint(transform.position);
        float currentPos = -keyworldHolderPosition;

        if (selectPos.x - keyworldHolderOffset < -960)
        {
            currentPos = keyworldHolderPosition;
        }

        keywordHolder.anchoredPosition = new Vector2(currentPos, keywordHolder.anchoredPosition.y);
    }

    #endregion

    // Card Visual Changes
    #region Card Visual Changes
    public void UnselectCard()
    {
        switch (cardType)
        {
            case CurseCardType.CURSE_SELECTION: UnselectCurseSel(); break;
            case CurseCardType.ENCYCLOPEDIA: UnselectEncyclopedia(); break;
        }
    }

    void UnselectCurseSel()
    {
        animator.SetBool(selectAnimParamID, false);

        if (keywordUI)
        {
            keywordUI.HideUI(true);
        }
    }

    void UnselectEncyclopedia()
    {
        selectedBackground.SetActive(false);

        if (keywordUI)
            keywordUI.HideUI(true);
    }

    /// <summary>
    /// Change the card Color depending on the cursebranch associated.
    /// </summary>
    /// <param name="branchIndex"></param>
    public void ChangeColor(int branchIndex)
    {
        // branchIndex must be valid for both curseBonusCategoryColor and the generation settings'
        // branchColor array.
        backgroundSprite.sprite = curseBonusCategoryColor[branchIndex].backgroundSprite;

        iconSprite.color = SingletonMagic<CursesManager>.singleton.generationSettings.branchColor[branchIndex];
    }

    /// <summary>
    /// Hide the card
    /// </summary>
    public void HideCard()
    {
        animator.SetBool(hideAnimParamID, true);

        if (keywordUI)
            keywordUI.HideUI(true);
    }

    /// <summary>
    /// Choose the card and open the Curse tree.
    /// </summary>
    public void ChooseCard()
    {
        // Choosing is also refused while the curse tree is already shown.
        if (SelectionPanel == null || SelectionPanel.InputDisable || SelectionPanel.ShowTree)
            return;

        animator.SetTrigger(chooseAnimParamID);
        // Slides the card to local x 0 while keeping its y and z.
        TargetPosition = new Vector3(0, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
        InMove = true;
        OnCardChoosed?.Invoke(this);

        if (keywordUI)
            keywordUI.HideUI(true);
    }

    /// <summary>
    /// Call when the animation is over. Will open the curse tree panel.
    /// </summary>
    public void OnChooseAnimEnd()
    {
        // Raised by the end of the choose animation; the panel's OnChooseCardEnd follows
        // OnChooseCard, which ran in ChooseCard.
        OnCardChoosedEnd?.Invoke(this);
    }
    #endregion

    // Animation Events
    #region Animation Events
    public void LaunchRerollAnim()
    {
        // Reroll runs in three steps: this trigger, then OnRerollUpdateVisual and OnRerollAnimEnd,
        // which hand control to the panel.
        animator.SetTrigger(rerollAnimParam);

        if (keywordUI)
            keywordUI.HideUI(true);
    }

    public void OnRerollUpdateVisual()
    {
        SelectionPanel.RerollUpdateVisual();
    }

    public void OnRerollAnimEnd()
    {
        SelectionPanel.RerollEnd();
        if (keywordUI)
            keywordUI.DisplayUI(false);
    }
    #endregion

    /// <summary>
    /// Disable must come before enable: enable restores whatever backupNav holds, and two disables
    /// in a row overwrite the saved navigation with the None mode.
    /// </summary>
    public void EnableNavigation(bool enable)
    {
        if (enable)
        {
            button.navigation = backupNav;
            highlightElementUI.enabled = true;
        }
        else
        {
            backupNav = button.navigation;
            button.navigation = new Navigation()
            {
                mode = Navigation.Mode.None,
            };
            highlightElementUI.enabled = false;
        }
    }

    /// <summary>
    /// Written by both init methods, read on selection.
    /// </summary>
    CursesManager.CurseTreeNode.CurseType curseType;
}
