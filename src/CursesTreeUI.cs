/*
 * Draws the curse tree held by the CursesManager singleton as pooled item and link objects, and in
 * unlock mode drives the card panel that picks curses to unlock. BuildTree hides and requeues all
 * pooled objects, assigns items to nodes depth first and places each node relative to its branch
 * root. It also links each node to its parents, then refreshes the danger markers and summary
 * counters. SetUnlockCurseMode must come before DisplayUI, which one frame later either selects an
 * unlocked item for browsing or opens the card panel. Unlocks made through UnlockCardCurse stay
 * pending until CloseCurseCardPanel applies them and calls the stored callback once.
 */
using Magic.Gameplay.Saving;
using Magic.Gameplay.UI;
using Magic.Helpers;
using Magic.UI;
using Rewired;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CursesTreeUI : UIModule
{
    public enum DisplayMode { ReadOnly, UnlockCurse }
    public bool CanQuit { get; set; } = true;

    public DisplayMode displayMode;
    public bool canDisplayStatistic;

    public GameAction[] onSelectionChangeActions;
    public GameAction[] onBeginUnlockCursesActions;
    public GameAction[] onReleaseUnlockCursesActions;
    public GameAction[] onUnlockBackToZeroActions;
    public GameAction[] onUnlockCursesActions;
    public GameAction[] onCantUnlockActions;

    public GameAction[] onOpenCursesDetailsAction;
    public GameAction[] onClosenCursesDetailsAction;

    public PauseMenu pauseMenu;

    public GameObject curseItemPrefab;
    public Transform curseItemFolder;
    public GameObject curseLinkPrefab;
    public Transform curseLinkFolder;
    /// <summary>
    /// Local position of each branch's root, indexed by a node's branchIndex in
    /// ComputeNodePosition.
    /// </summary>
    public Transform[] rootsPositions;
    public Transform dangerRootsPosition;

    public CurseCardSelectionUI cursesCardSelection;
    public RectTransform levelSelection;
    public CanvasGroup curseTreeCanvasGrp;

    public Image[] branchsBackgrounds;
    public TextMeshProUGUI[] ranksText;
    public Animator summaryAnimator;
    /// <summary>
    /// Holds one entry for each unlocked-curse counter from CursesManager, plus a final entry that
    /// UpdateCurrentCursesInfo fills with the danger totals.
    /// </summary>
    public CurseSummaryInfo[] cursesInfo;
    /// <summary>
    /// Appended after a description whose count is above one; a count of 3 gives "   x3".
    /// </summary>
    public string curseListMultiplicatorFormat = "   x{0}";
    public bool displayTitleInSummary;
    [System.Serializable]
    public class CurseSummaryInfo
    {
        public TextMeshProUGUI counter;
        public TextMeshProUGUI textList;
    }

    public CurseItemInfoUI curseInfoWindow;

    /// <summary>
    /// Grid steps for nodes whose positions are being computed. horizontalIndex times direction
    /// scales the horizontal step, and depth scales the vertical step.
    /// </summary>
    public float itemVerticalOffset = 100f;
    public float itemHorizontalOffset = 100f;
    public float finalItemVecticalOffset = 50f;

    public float levelSelectionSpeed = 10f;
    public float levelSelectHeight = 120f;
    public float levelSelectLastLevelHeight = 220f;
    private float levelSelectionTarget;
    private float levelSelectionHeightTarget;

    public float timeToUnlock = 1f;

    /// <summary>
    /// Every item ever instantiated. BuildTree only grows this list and refills availableItems from
    /// it, so items are reused across rebuilds.
    /// </summary>
    private List<CurseItemUI> spawnedItems = new List<CurseItemUI>();
    /// <summary>
    /// Maps each node of the current build to its item. BuildTree clears and refills it, and the
    /// indexer lookups in this class throw for a node that is not present.
    /// </summary>
    private Dictionary<CursesManager.CurseTreeNode, CurseItemUI> curseItemDictionary = new Dictionary<CursesManager.CurseTreeNode, CurseItemUI>();
    private List<CurseLinkUI> spawnedLinks = new List<CurseLinkUI>();
    private Queue<CurseItemUI> availableItems = new Queue<CurseItemUI>();
    private Queue<CurseLinkUI> availableLinks = new Queue<CurseLinkUI>();

    private CurseItemUI selectedItem;
    
    [Magic.Helpers.I2Term]
    public string rankTerm;

    private bool statisticPanelOpen;
    /// <summary>
    /// Selection saved when the summary opens and restored when it closes.
    /// </summary>
    private GameObject previousSelectedObject;

    /// <summary>
    /// Stays true from DisplayUI until its delayed step runs, and in unlock mode until the card
    /// panel hides; Update ignores input the whole time.
    /// </summary>
    private bool disableInput;

    /// <summary>
    /// Set around selections made from code, so ItemSelectionChange skips the selection-change
    /// actions for them.
    /// </summary>
    private bool disableSelSound;

    /// <summary>
    /// Stored by SetUnlockCurseMode and called once by CloseCurseCardPanel with the cancel flag,
    /// the danger choice and the reroll info.
    /// </summary>
    private System.Action<bool, bool, CursesList.CurseRerollInfo> onCurseUIClose;
    
    public class UnlockNodeCurseInfo
    {
        public CursesManager.CurseTreeNode curse;
        public CursesManager.CurseTreeNode.CurseType curseType;
    }
    /// <summary>
    /// Unlocks chosen in the card panel whose effects wait for ApplyUnlockCardEffect. The list is
    /// emptied when the panel opens and again after the effects are applied.
    /// </summary>
    private List<UnlockNodeCurseInfo> unlockedCurses = new List<UnlockNodeCurseInfo>();

    /// <summary>
    /// Maps nodeIndex to a bonus that overrides the manager's assignment in
    /// GetUnlockableCursesAndAssign; null means there are no overrides.
    /// </summary>
    public CursesList.CurseRerollInfo LastRerollInfo { get; set; } = null;

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        // An initialised manager already has its trees, so only the UI objects are rebuilt;
        // otherwise the trees are generated first.
        if (SingletonMagic<CursesManager>.singleton.IsInit) { 



            BuildTree();
        }
        else
        {
            GenerateAndBuildTree();
        }

        statisticPanelOpen = false;
        
        disableInput = true;
        // Runs after a delay of one unscaled frame time, once the rebuilt items are active. The
        // selection is cleared before being set so the event system registers the new object as a
        // change.
        MagicUtility.RunAfter(()=> {

            if(displayMode == DisplayMode.ReadOnly)
            {
                selectedItem = null;

                // With no unlocked curse nothing is selected, but input is still enabled.
                if (SingletonMagic<CursesManager>.singleton.GetUnlockCurseCount(true) > 0)
                {
                    disableSelSound = true;
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(GetFirstUnlockedCurseItem().button.gameObject);
                    disableSelSound = false;
                }
                disableInput = false;

                cursesCardSelection.gameObject.SetActive(false);
                summaryAnimator.gameObject.SetActive(true);
            }
            else
            {
                // In unlock mode input stays disabled here; OnPopUpClose enables it once the card
                // panel hides.
                OpenCurseCardPanel();
                summaryAnimator.gameObject.SetActive(false);
            }
        }, Time.unscaledDeltaTime);

    }

    /// <summary>
    /// Checks the root of branch 1 first, then scans the roots of all branches in order and returns
    /// the first unlocked one, or null if none is unlocked. Only root nodes are checked, and
    /// CurseTreeNodes needs at least two branches.
    /// </summary>
    private CurseItemUI GetFirstUnlockedCurseItem()
    {
        CurseItemUI outCurse = SingletonMagic<CursesManager>.singleton.CurseTreeNodes[1][0].isUnlock ? curseItemDictionary[SingletonMagic<CursesManager>.singleton.CurseTreeNodes[1][0]] : null;

        if (outCurse == null)
        {
            for(int i = 0; i < SingletonMagic<CursesManager>.singleton.CurseTreeNodes.Count; i++)
            {
                outCurse = SingletonMagic<CursesManager>.singleton.CurseTreeNodes[i][0].isUnlock ? curseItemDictionary[SingletonMagic<CursesManager>.singleton.CurseTreeNodes[i][0]] : null;
                if (outCurse != null)
                {
                    return outCurse;
                }
            }
        }

        return outCurse;
    }

    private void OpenCurseCardPanel()
    {
        // The tree stops taking input and raycasts while the card panel is up; CloseCurseCardPanel
        // restores both.
        curseTreeCanvasGrp.interactable = false;
        curseTreeCanvasGrp.blocksRaycasts = false;

        cursesCardSelection.Cursetree = this;
        cursesCardSelection.SetUpPanel(GetUnlockableCursesAndAssign());
        // OnPopUpClose unsubscribes itself when it runs, so each opening leaves at most one
        // handler attached.
        cursesCardSelection.OnHide += OnPopUpClose;
        cursesCardSelection.DisplayUI(false);

        // Any pending unlocks from an earlier opening are dropped without being applied.
        unlockedCurses.Clear();
    }

    public void CloseCurseCardPanel(bool selectDangerCurse, bool cancel)
    {
        // Pending effects are applied before the panel hides and before the callback runs, so the
        // callback sees them already applied.
        ApplyUnlockCardEffect();

        cursesCardSelection.HideUI(false);
        curseTreeCanvasGrp.interactable = true;
        curseTreeCanvasGrp.blocksRaycasts = true;

        pauseMenu.CantQuit = false;

        onCurseUIClose?.Invoke(cancel, selectDangerCurse, LastRerollInfo);
        // Cleared so that a later close without a new SetUnlockCurseMode does not call the
        // callback again.
        onCurseUIClose = null;

        pauseMenu.DisablePauseMenu();
    }
    private void OnPopUpClose()
    {
        MagicUtility.RunAfter(() => {

            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            // Selects the root of branch 1 after one unscaled frame time, and only then re-enables
            // input.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(curseItemDictionary[SingletonMagic<CursesManager>.singleton.CurseTreeNodes[1][0]].button.gameObject);
            disableInput = false;
        }, Time.unscaledDeltaTime);

        cursesCardSelection.OnHide -= OnPopUpClose;
    }
    public void Update()
    {
        if (disableInput)
            return;

        // In read-only mode, the UIYmenu action of the first Rewired player toggles the summary
        // panel; unlock mode has no input handling here.
        if (displayMode == DisplayMode.ReadOnly)
        {
            if (Rewired.ReInput.players.Players[0].GetButtonDown(RewiredActions.UIYmenu))
            {
                if (statisticPanelOpen)
                {
                    summaryAnimator.SetBool("Open", false);
                    statisticPanelOpen = false;

                    disableSelSound = true;
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(previousSelectedObject);
                    disableSelSound = false;

                    for(int i = 0; i < onClosenCursesDetailsAction.Length; i++)
                    {
                        onClosenCursesDetailsAction[i].Action(this);
                    }

                }
                else
                {
                    previousSelectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
                    summaryAnimator.SetBool("Open", true);
                    statisticPanelOpen = true;

                    for(int i = 0; i < onOpenCursesDetailsAction.Length; i++)
                    {
                        onOpenCursesDetailsAction[i].Action(this);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlock mode lasts for one showing, so SetUnlockCurseMode must be called again before the
    /// next one.
    /// </summary>
    public void OnDisable()
    {
        if(displayMode == DisplayMode.UnlockCurse)
        {
            displayMode = DisplayMode.ReadOnly;
        }
    }
    public void UpdateTreeVisual()
    {
        for(int i = 0; i < spawnedItems.Count; i++)
        {
            spawnedItems[i].UpdateVisual();

            if (IsUnlockable(spawnedItems[i]))
            {
                spawnedItems[i].SetHasUnlockable();
            }
        }
    }

    /// <summary>
    /// Marks danger nodes that can be unlocked. A DangerCursesDepth of -1 means every distinct
    /// depth that has an unlockable item, so items at depths 2, 2 and 3 give levels 2 and 3; any
    /// other value means that depth only. Outside unlock mode IsUnlockable is false, so the -1 case
    /// marks nothing, and this method only sets marks without clearing them.
    /// </summary>
    public void UpdateDangerCurseDisplay()
    {
        List<int> levelToDisplayDanger = new List<int>();


        if(cursesCardSelection.DangerCursesDepth == -1)
        {
            for (int j = 0; j < spawnedItems.Count; j++)
            {
                if (IsUnlockable(spawnedItems[j]) && !levelToDisplayDanger.Contains(spawnedItems[j].AssociatedNode.depth))
                {
                    levelToDisplayDanger.Add(spawnedItems[j].AssociatedNode.depth);
                }
            }
        }
        else
        {
            levelToDisplayDanger.Add(cursesCardSelection.DangerCursesDepth);
        }

        foreach(int level in levelToDisplayDanger)
        {
            var dangerCurses = SingletonMagic<CursesManager>.singleton.GetUnlockableDangerAtLevel(level);

            if(dangerCurses != null)
            {
                for (int i = 0; i < dangerCurses.Count; i++)
                {
                    curseItemDictionary[dangerCurses[i]].SetHasDangerUnlockable();
                }
            }
        }
    }

    /// <summary>
    /// Per-type counts and lists fill cursesInfo at the same index, and then the last cursesInfo
    /// entry is written with the danger totals.
    /// </summary>
    private void UpdateCurrentCursesInfo()
    {
        for(int i = 0; i < SingletonMagic<CursesManager>.singleton.UnlockedCursesCount.Length; i++)
        {
            cursesInfo[i].counter.SetText("x" + SingletonMagic<CursesManager>.singleton.UnlockedCursesCount[i].ToString());
            Dictionary<CursesList.CurseDescriptor, int> currentList = SingletonMagic<CursesManager>.singleton.GetUnlockedBonus(i);

            cursesInfo[i].textList.SetText(ComputeCurseListText(currentList));
        }

        cursesInfo[cursesInfo.Length - 1].counter.SetText("x" + SingletonMagic<CursesManager>.singleton.UnlockedDangerCursesCount);
        Dictionary<CursesList.CurseDescriptor, int> currentDangerList = SingletonMagic<CursesManager>.singleton.GetUnlockedDanger();
        cursesInfo[cursesInfo.Length - 1].textList.SetText(ComputeCurseListText(currentDangerList));
    }

    /// <summary>
    /// Entries are joined with line breaks, and with displayTitleInSummary each name sits on its
    /// own line above its description. Two entries with counts 1 and 3 give descA, a line break,
    /// then descB followed by "   x3" in the default format. An empty dictionary gives an empty
    /// string.
    /// </summary>
    private string ComputeCurseListText(Dictionary<CursesList.CurseDescriptor, int> curseList)
    {
        string currentText = "";
        foreach (var item in curseList)
        {
            

            if (currentText != "")
            {
                currentText += "\n";
            }
            if (displayTitleInSummary)
            {
                currentText += item.Key.GetTextName() + "\n";
            }
            var txt = item.Key.GetTextDescription();


            currentText += txt;

            if (item.Value > 1)
            {
                currentText += string.Format(curseListMultiplicatorFormat, item.Value);
            }
        }

        return currentText;
    }
    /// <summary>
    /// Hides and requeues all pooled items and links, and grows the item pool to CurseCount so
    /// there is one item per node. It then places the tree. ItemPositionSelected is set only after
    /// ComputePosition, so positions are computed while the flag is still false and later builds
    /// reuse the positions stored on the nodes.
    /// </summary>
    public void BuildTree()
    {
        for(int i = 0; i < spawnedItems.Count; i++)
        {
            spawnedItems[i].gameObject.SetActive(false);
        }

        if(spawnedItems.Count < SingletonMagic<CursesManager>.singleton.CurseCount)
        {
            for(int i = spawnedItems.Count; i < SingletonMagic<CursesManager>.singleton.CurseCount; i++)
            {
                GameObject spawned = Instantiate(curseItemPrefab, curseItemFolder);
                spawned.SetActive(false);
                CurseItemUI spawnedItem = spawned.GetComponent<CurseItemUI>();
                spawnedItems.Add(spawnedItem);
            }
        }
        
        availableItems.Clear();
        foreach(var item in spawnedItems)
        {
            availableItems.Enqueue(item);
        }

        for(int i = 0; i < spawnedLinks.Count; i++)
        {
            spawnedLinks[i].gameObject.SetActive(false);
        }

        availableLinks.Clear();
        foreach (var item in spawnedLinks)
        {
            availableLinks.Enqueue(item);
        }

        curseItemDictionary.Clear();
        ComputePosition();

        SingletonMagic<CursesManager>.singleton.ItemPositionSelected = true;

        for(int i = 0; i < branchsBackgrounds.Length; i++)
        {
            // Background i takes colour i from the generation settings, so that list needs an
            // entry for every branch background.
            branchsBackgrounds[i].color = SingletonMagic<CursesManager>.singleton.generationSettings.branchBackgroundColor[i];
        }

        for(int i = 0; i < ranksText.Length; i++)
        {
            ranksText[i].text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(rankTerm), i+1);
        }


        UpdateDangerCurseDisplay();
        UpdateCurrentCursesInfo();
    }

    private void ComputePosition()
    {
        // Each branch has items assigned to all its nodes before positioning starts, because
        // ComputeNodePosition looks up the item of every node it visits.
        for(int i = 0; i < SingletonMagic<CursesManager>.singleton.CurseTreeNodes.Count; i++)
        {
            SingletonMagic<CursesManager>.singleton.ComputeBranchHoritontalPos(i);
            AssignCurseItem(SingletonMagic<CursesManager>.singleton.CurseTreeNodes[i][0]);
            ComputeNodePosition(SingletonMagic<CursesManager>.singleton.CurseTreeNodes[i][0]);
        }
    }

    public void SetUnlockCurseMode(System.Action<bool, bool, CursesList.CurseRerollInfo> closeMenuCallback, CursesList.CurseRerollInfo rerollInfo = null)
    {
        displayMode = DisplayMode.UnlockCurse;
        onCurseUIClose = closeMenuCallback;
        LastRerollInfo = rerollInfo;
    }

    /// <summary>
    /// Walks depth first over childs, taking one pooled item per visit. Dequeue throws when more
    /// nodes are visited than items exist, and Add throws if a node is reached a second time.
    /// </summary>
    private void AssignCurseItem(CursesManager.CurseTreeNode curseTreeNode)
    {
        CurseItemUI curseItem = availableItems.Dequeue();
        curseItemDictionary.Add(curseTreeNode, curseItem);
        curseItem.SetItem(curseTreeNode, this);
        curseItem.gameObject.SetActive(true);

        for(int i = 0; i < curseTreeNode.childs.Count; i++)
        {
            AssignCurseItem(curseTreeNode.childs[i]);
        }
    }

    /// <summary>
    /// Positions are computed only while ItemPositionSelected is false. A main-branch root sits at
    /// its branch root, and other nodes are offset: horizontalIndex 2, direction -1 and depth 3
    /// with both offsets at 100 give the root plus (-200, 300). Main-branch leaves move up by
    /// finalItemVecticalOffset more. Links to parents are placed after the node's own position,
    /// children follow, and the unlockable mark comes last.
    /// </summary>
    private void ComputeNodePosition(CursesManager.CurseTreeNode curseTreeNode)
    {
        CurseItemUI gameCurse = curseItemDictionary[curseTreeNode];

        if (!SingletonMagic<CursesManager>.singleton.ItemPositionSelected )
        {
            Vector3 rootPosition = rootsPositions[curseTreeNode.branchIndex].localPosition;
            if (curseTreeNode.depth == 0 && curseTreeNode.inMainBranch)
            {
                curseTreeNode.position = rootPosition;
            }
            else
            {
                curseTreeNode.position = new Vector2(rootPosition.x + itemHorizontalOffset * curseTreeNode.horizontalIndex * curseTreeNode.direction, rootPosition.y + itemVerticalOffset * curseTreeNode.depth);
                if (curseTreeNode.inMainBranch && curseTreeNode.childs.Count == 0)
                {
                    curseTreeNode.position += Vector2.up * finalItemVecticalOffset;
                }
            }
        }
        
        gameCurse.transform.localPosition = curseTreeNode.position;

        for (int i = 0; i < curseTreeNode.parents.Count; i++)
        {
            SetLink(curseTreeNode.parents[i], curseTreeNode);
        }

        
        for(int i = 0; i < curseTreeNode.childs.Count; i++)
        {
            ComputeNodePosition(curseTreeNode.childs[i]);
        }

        if (IsUnlockable(gameCurse))
        {
            gameCurse.SetHasUnlockable();
        }
    }

    /// <summary>
    /// Nothing is unlockable outside unlock mode or once the card panel has moved past the bonus choice.
    /// </summary>
    private bool IsUnlockable(CurseItemUI item)
    {
        if (displayMode != DisplayMode.UnlockCurse)
        {
            return false;
        }
        else
        {
            return cursesCardSelection.State == CurseCardSelectionUI.ECardSelectionState.SelectBonus && item.AssociatedNode.IsUnlockable();
        }
    }

    /// <summary>
    /// Collects unlockable nodes from every pooled item and lets CursesManager assign their curses.
    /// It then replaces the bonus of any node whose nodeIndex has a reroll entry, so reroll choices
    /// take priority over the new assignment.
    /// </summary>
    private List<CursesManager.CurseTreeNode> GetUnlockableCursesAndAssign()
    {
        List<CursesManager.CurseTreeNode> list = new List<CursesManager.CurseTreeNode>();
        for(int i = 0; i < spawnedItems.Count; i++)
        {
            if (spawnedItems[i].AssociatedNode.IsUnlockable())
            {
                list.Add(spawnedItems[i].AssociatedNode);
            }
        }

        SingletonMagic<CursesManager>.singleton.AssignCurseToNode(list);

        if (LastRerollInfo != null)
        {
            for(int i = 0; i < list.Count; i++)
            {
                if (LastRerollInfo.rerollInfoList.ContainsKey(list[i].nodeIndex))
                {
                    list[i].bonusDescriptor = LastRerollInfo.rerollInfoList[list[i].nodeIndex];
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Nodes with branchIndex -1 get no link. Each link is centred between the two positions,
    /// stretched to their distance and rotated by 90 degrees plus the signed angle from up; parent
    /// (0,0) and node (0,100) give centre (0,50), width 100 and rotation 90. Newly created links
    /// join spawnedLinks so BuildTree can requeue them.
    /// </summary>
    private void SetLink(CursesManager.CurseTreeNode parent, CursesManager.CurseTreeNode node)
    {
        if (node.branchIndex == -1)
            return;
        CurseLinkUI link = availableLinks.Count == 0 ? null : availableLinks.Dequeue();
        if (link == null)
        {
            link = Instantiate(curseLinkPrefab, curseLinkFolder).GetComponent<CurseLinkUI>();
            spawnedLinks.Add(link);
        }

        link.gameObject.SetActive(true);

        RectTransform rectTransorm = link.transform as RectTransform;

        var vec = node.position - parent.position;
        rectTransorm.localPosition = (parent.position + vec / 2);
        rectTransorm.sizeDelta = new Vector2(vec.magnitude, rectTransorm.sizeDelta.y);

        var angle = Vector2.SignedAngle(Vector2.up, vec.normalized);

        rectTransorm.rotation = Quaternion.Euler(0f, 0f, 90f + angle);

        // The link is stored on the child's item and drawn according to the child's unlock state.
        curseItemDictionary[node].ParentLinks.Add(link);
        link.ChangeVisualType(node.isUnlock);
    }

    /// <summary>
    /// Also exposed as an inspector button. Regenerates the trees in CursesManager and rebuilds
    /// every UI object.
    /// </summary>
    [Button("Generate Trees", ButtonSizes.Large)]
    public void GenerateAndBuildTree()
    {
        curseInfoWindow.Hide();
        SingletonMagic<CursesManager>.singleton.GenerateTrees();
        BuildTree();
    }
    
    /// <summary>
    /// Ignores reselection of the current item and any change while the summary is open.
    /// </summary>
    public void ItemSelectionChange(CurseItemUI item, CursesManager.CurseTreeNode associatedNode)
    {
        bool sameItem = selectedItem == item;

        if (sameItem || statisticPanelOpen)
        {
            return;
        }

        selectedItem = item;
        if (!disableSelSound && !sameItem )
        {
            for (int i = 0; i < onSelectionChangeActions.Length; i++)
            {
                onSelectionChangeActions[i].Action(this);
            }
        }


        // In unlock mode, selecting an unlockable bonus node highlights the first unlockable
        // danger node at the same depth and replaces any earlier highlight. Any other selection in
        // unlock mode clears that highlight.
        if (displayMode == DisplayMode.UnlockCurse && associatedNode.IsUnlockable() && associatedNode.curseType == CursesManager.CurseTreeNode.CurseType.Bonus)
        {
            var dangerNode = SingletonMagic<CursesManager>.singleton.GetFirstUnlockableDangerAtLevel(associatedNode.depth);

            if(dangerNode != null)
            {
                if (lastDangerAutoSelect != curseItemDictionary[dangerNode])
                {
                    if (lastDangerAutoSelect != null)
                    {
                        lastDangerAutoSelect.UnHighlightItem();
                    }

                    lastDangerAutoSelect = curseItemDictionary[dangerNode];
                    lastDangerAutoSelect.HighlightItem();
                }
            }
            else if (lastDangerAutoSelect != null)
            {
                lastDangerAutoSelect.UnHighlightItem();
                lastDangerAutoSelect = null;
            }
        }
        else if(displayMode == DisplayMode.UnlockCurse && lastDangerAutoSelect != null)
        {
            lastDangerAutoSelect.UnHighlightItem();
            lastDangerAutoSelect = null;
        }




        // The last argument is false only for nodes in branch 2.
        curseInfoWindow.InitInfo(item, IsUnlockable(item), associatedNode.branchIndex != 2);

    }

    /// <summary>
    /// Marks the node unlocked at once and preloads its effect. The effect itself waits for
    /// ApplyUnlockCardEffect unless forceApplyCurse applies it now. The dictionary indexer throws
    /// for an unknown node, so the null test only catches a null or destroyed item stored for it.
    /// </summary>
    public void UnlockCardCurse(CursesManager.CurseTreeNode associatedNode, CursesManager.CurseTreeNode.CurseType curseType, bool forceApplyCurse = false)
    {
        CurseItemUI item = curseItemDictionary[associatedNode];

        if (item == null)
            return;

        selectedItem = item;
        
        associatedNode.isUnlock = true;

        UnlockNodeCurseInfo curseInfo = new UnlockNodeCurseInfo();
        curseInfo.curse = selectedItem.AssociatedNode;
        curseInfo.curseType = curseType;
        unlockedCurses.Add(curseInfo);

        selectedItem.AssociatedNode.PreloadCurseEffect(curseType);

        //Force apply
        if (forceApplyCurse)
        {
            selectedItem.AssociatedNode.ApplyCurseEffect(curseType);
        }

        UpdateCurseTreeMenu();
    }

    public void ApplyUnlockCardEffect()
    {
        // Applies pending effects in the order they were unlocked, skipping null entries.
        for(int i = 0; i < unlockedCurses.Count; i++)
        {
            if(unlockedCurses[i] != null)
            unlockedCurses[i].curse.ApplyCurseEffect(unlockedCurses[i].curseType);
        }

        unlockedCurses.Clear();
    }

    public void UpdateCurseTreeMenu()
    {
        // Unlock counts are recounted before the visuals and the summary read them.
        SingletonMagic<CursesManager>.singleton.UpdateCurseUnlockCount();

        UpdateTreeVisual();
        UpdateDangerCurseDisplay();
        UpdateCurrentCursesInfo();
    }

    public void HighlightCurseItem(CursesManager.CurseTreeNode associatedNode)
    {
        // The indexer throws for a node outside the current build; the truth test skips a
        // destroyed item.
        CurseItemUI item = curseItemDictionary[associatedNode];
        if (item)
            item.HighlightItem();
    }

    public void UnHighlightCurseItem(CursesManager.CurseTreeNode associatedNode)
    {
        CurseItemUI item = curseItemDictionary[associatedNode];
        if (item)
            item.UnHighlightItem();
    }

    /// <summary>
    /// Danger item highlighted by ItemSelectionChange, kept so the next selection change can
    /// unhighlight it.
    /// </summary>
    private CurseItemUI lastDangerAutoSelect;
}
