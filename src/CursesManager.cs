/*
 * Builds one curse tree per configured branch, draws curse descriptors for its nodes, and tracks
 * which nodes are unlocked. GenerateTrees lays out each branch as a main path with random side
 * nodes, then marks some nodes as Danger. AssignCurseToNode later fills in descriptors through a
 * weighted pick that uses the seeded generator set by SetRandomSeed. Nodes live in a flat list
 * whose positions match each node's nodeIndex, and in per-branch lists whose first entry is the
 * root; ApplyLoadedData rebuilds both from the save. Unlock counts are cached by
 * UpdateCurseUnlockCount, so the count and altar checks are only as fresh as the last call to it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using FMODUnity;
using FMOD.Studio;
using MagicAssets;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine.AddressableAssets;

/// <summary>
/// Generates a procedural curse tree, plus it manages the unlocked curse.
/// </summary>
public class CursesManager : SingletonMagic<CursesManager>, ISaved
{
    #region subcalsses

    #region CurseTreeNode
    /// <summary>
    /// A single node of a curse tree. Its parent and child links and its descriptors are not
    /// serialized. They are saved as nodeIndex lists and descriptor ID strings, and
    /// RelinkCurseDescriptor rebuilds them against the flat node list.
    /// </summary>
    [Serializable]
    public class CurseTreeNode : ISaveCallbackReceiver
    {
        #region vars

        /// <summary>
        /// A Bonus node sits one depth below its parent, while a Danger node keeps its parent's
        /// depth (see the constructor).
        /// </summary>
        public enum CurseType
        {
            Bonus,
            Danger
        }

        /// <summary>
        /// GenerateMainBranchTree gives Root to the first main-path node and Final to the last one;
        /// every other node stays Normal.
        /// </summary>
        public enum NodeType
        {
            Root,
            Normal,
            Final
        }

        // Relations
        [NonSerialized]
        public List<CurseTreeNode> parents = new List<CurseTreeNode>();
        [NonSerialized]
        public List<CurseTreeNode> childs = new List<CurseTreeNode>();

        // variables
        public NodeType nodeType = NodeType.Normal;
        [NonSerialized]
        public CursesList.CurseDescriptor bonusDescriptor;
        [NonSerialized]
        public CursesList.CurseDescriptor dangerDescriptor;
        /// <summary>
        /// Depth counts bonus steps from the root, which is 0. SelectCurseForNode derives the curse
        /// level to draw from it: depth for a Danger node, depth + 1 for a Bonus node.
        /// </summary>
        public int depth;
        public CurseType curseType;
        public bool inMainBranch;
        public int branchIndex;
        /// <summary>
        /// Equals the node's position in the manager's flat node list at creation. The saved parent
        /// and child IDs index into that list, so its order must be the same at save and at load.
        /// </summary>
        public int nodeIndex;

        /// <summary>
        /// Column set by RecursivelyComputeHorizontalPos: 0 for main-path nodes, and counted
        /// outward per depth for side nodes.
        /// </summary>
        public int horizontalIndex;

        /// <summary>
        /// Set to -1 or 1 for side nodes to give the side they grow on; main-path nodes are set to
        /// 0.
        /// </summary>
        public int direction = 1;

        [HideInInspector]
        public UnityEngine.Vector2 position;

        public bool isUnlock;

        /// <summary>
        /// Drawn in [0, nodeVisualVariantCount) at construction; variantUnlockIndex starts equal to
        /// it.
        /// </summary>
        public int variantIndex;

        /// <summary>
        /// Drawn at construction between minus and plus the settings' angleVariation.
        /// </summary>
        public float angleVariation;

        public int variantUnlockIndex;

        /// <summary>
        /// When set, DangerDescriptor yields the list's nullify curse in place of the drawn danger,
        /// and the drawn danger is neither applied nor preloaded.
        /// </summary>
        public bool isNullify;

        /// <summary>
        /// Returns "None" while no bonus descriptor is set, for example before AssignCurseToNode
        /// runs or for a locked node after a reload.
        /// </summary>
        public string NodeName
        {
            get
            {
                if(bonusDescriptor == null)
                {
                    return "None";
                }
                return bonusDescriptor.name;
            }
        }

        /// <summary>
        /// Only the bonus side; the danger side goes through DangerDescriptor, which honours
        /// isNullify.
        /// </summary>
        public CursesList.CurseDescriptor Descriptor
        {
            get
            {
                return bonusDescriptor;
            }
        }
        public CursesList.CurseDescriptor DangerDescriptor
        {
            get
            {
                if(isNullify)
                {
                    return SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.nullifyCurse;
                }
                else
                {
                    return dangerDescriptor;
                }
            }
        }

        /// <summary>
        /// Extra dangers on a node, each with its own nullify flag. They are counted, applied,
        /// preloaded and saved next to the node's main danger.
        /// </summary>
        public List<DangerInfo> additionalDanger = new List<DangerInfo>();

        #endregion
        #region saved indexes
        /// <summary>
        /// Serialized copies of the parents and childs links, stored as nodeIndex values, because
        /// the object lists themselves are not serialized.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        List<int> parentsID = new List<int>();
        [HideInInspector]
        [SerializeField]
        List<int> childsID = new List<int>();

        /// <summary>
        /// Written by OnBeforeSave; an empty string tells RelinkCurseDescriptor there is no
        /// descriptor to restore.
        /// </summary>
        [HideInInspector]
        public string bonusDescriptorID;
        [HideInInspector]
        public string dangerDescriptorID;
        #endregion

        /// <summary>
        /// Links the node to its parent in both directions, storing both the object and the index
        /// on each side so the lists stay paired for saving. For example, a Bonus child of a
        /// depth-2 parent gets depth 3, and a Danger child gets depth 2. It reads settings from the
        /// CursesManager singleton and draws from UnityEngine.Random, so the singleton must exist,
        /// and every construction consumes random values.
        /// </summary>
        public CurseTreeNode(CurseType type, CurseTreeNode parentNode, int branchID, int nodeID)
        {
            branchIndex = branchID;
            nodeIndex = nodeID;
            curseType = type;
            if (parentNode == null)
            {
                depth = 0;
            }
            else
            {
                if (curseType == CurseType.Bonus)
                {
                    depth = parentNode.depth + 1;
                }
                else if (curseType == CurseType.Danger)
                {
                    depth = parentNode.depth;
                }
                parents.Add(parentNode);
                parentsID.Add(parentNode.nodeIndex);

                parentNode.childs.Add(this);
                parentNode.childsID.Add(nodeIndex);
            }

            variantIndex = UnityEngine.Random.Range(0, SingletonMagic<CursesManager>.singleton.generationSettings.nodeVisualVariantCount);
            variantUnlockIndex = variantIndex;

            angleVariation = UnityEngine.Random.Range(-SingletonMagic<CursesManager>.singleton.generationSettings.angleVariation, SingletonMagic<CursesManager>.singleton.generationSettings.angleVariation);
        }
        /// <summary>
        /// Returns null for branch -1 nodes, because the branch name lookup accepts only configured
        /// indices.
        /// </summary>
        public string GetBranchName()
        {
            return SingletonMagic<CursesManager>.singleton.GetBranchNameFromIndex(branchIndex);
        }
        /// <summary>
        /// A node is unlockable when it is still locked and either has no parent or has at least
        /// one unlocked parent. For example, a locked child of an unlocked root qualifies, while a
        /// locked child of a locked node does not.
        /// </summary>
        public bool IsUnlockable()
        {
            if (isUnlock)
            {
                return false;
            }
            if (parents.Count == 0)
            {
                return true;
            }
            for (int i = 0; i < parents.Count; i++)
            {
                if (parents[i].isUnlock)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sums over this node and all of its descendants, and descends even through locked nodes.
        /// Bonus mode counts every unlocked node whatever its type. Danger mode counts unlocked
        /// Danger nodes, plus one for each additional danger that has a descriptor. For example, an
        /// unlocked Danger node with two additional dangers, one without a descriptor, contributes
        /// 2.
        /// </summary>
        public int GetUnlockCurseCount(CurseType type = CurseType.Bonus)
        {
            int count = 0;
            if (isUnlock)
            {
                switch (type)
                {
                    case CurseType.Bonus:
                        count += 1;
                        break;
                    case CurseType.Danger:
                        if(curseType == CurseType.Danger)
                        {
                            count += 1;
                            if(additionalDanger != null)
                            {
                                for (int i = 0; i < additionalDanger.Count; i++)
                                {
                                    if (additionalDanger[i] != null && additionalDanger[i].dangerDescriptor != null)
                                    {
                                        count += 1;
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            for (int i = 0; i < childs.Count; i++)
            {
                count += childs[i].GetUnlockCurseCount(type);
            }
            return count;
        }

        /// <summary>
        /// Bonus mode applies the bonus descriptor. Danger mode applies the main danger unless it
        /// is nullified, then each additional danger that is neither nullified nor empty. Null
        /// descriptors are skipped, not applied.
        /// </summary>
        public void ApplyCurseEffect(CurseType effectType)
        {
            switch (effectType)
            {
                case CurseType.Bonus:
                    if(bonusDescriptor != null)
                        bonusDescriptor.ApplyEffect();
                    break;
                case CurseType.Danger:
                    if (!isNullify && dangerDescriptor != null)
                        dangerDescriptor.ApplyEffect();
                    if (additionalDanger != null)
                    {
                        for (int i = 0; i < additionalDanger.Count; i++)
                        {
                            //If additional danger not nullify or null, apply effect
                            if (additionalDanger[i] != null && !additionalDanger[i].isNullify && additionalDanger[i].dangerDescriptor != null)
                                additionalDanger[i].dangerDescriptor.ApplyEffect();
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Uses the same skip rules as ApplyCurseEffect, so what gets preloaded matches what would
        /// be applied.
        /// </summary>
        public void PreloadCurseEffect(CurseType effectType)
        {
            switch (effectType)
            {
                case CurseType.Bonus:
                    if (bonusDescriptor != null)
                        bonusDescriptor.PreloadCurseEffect();
                    break;
                case CurseType.Danger:
                    if (!isNullify && dangerDescriptor != null)
                        dangerDescriptor.PreloadCurseEffect();
                    if (additionalDanger != null)
                    {
                        for (int i = 0; i < additionalDanger.Count; i++)
                        {
                            //If additional danger not nullify or null, preload effect
                            if (additionalDanger[i] != null && !additionalDanger[i].isNullify && additionalDanger[i].dangerDescriptor != null)
                                additionalDanger[i].dangerDescriptor.PreloadCurseEffect();
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// A locked node saves empty IDs, so its drawn descriptors do not survive a reload. The
        /// additionalDanger list is created if it is null so that a list is always saved. Each
        /// entry writes its own ID whatever the node's unlock state.
        /// </summary>
        public void OnBeforeSave()
        {
            //if curse is unlock, we save the curse descriptor id
            bonusDescriptorID = isUnlock && bonusDescriptor != null ? bonusDescriptor.CurseDescriptorIndex : "";
            dangerDescriptorID = isUnlock && dangerDescriptor != null ? dangerDescriptor.CurseDescriptorIndex : "";

            if (additionalDanger == null)
            {
                additionalDanger = new List<DangerInfo>();
            }
            //for each danger curse, save the descriptor id
            for (int i = 0; i < additionalDanger.Count; i++)
            {
                additionalDanger[i].OnBeforeSave();
            }
        }
        public void OnAfterLoad() { }
        /// <summary>
        /// Must run after every node in allNode is deserialized, because the saved IDs index into
        /// that list. It appends links without clearing the lists first, so it belongs once per
        /// load. A locked node ends with null descriptors.
        /// </summary>
        public void RelinkCurseDescriptor(ref List<CurseTreeNode> allNode)
        {
            //if is unlock, re linke the descriptor from all curse descriptor in the scriptable
            bonusDescriptor = isUnlock && bonusDescriptorID != "" ? SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.GetDescriptor(bonusDescriptorID) : null;
            dangerDescriptor = isUnlock && dangerDescriptorID != "" ? SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.GetDescriptor(dangerDescriptorID) : null;

            if (additionalDanger == null)
            {
                additionalDanger = new List<DangerInfo>();
            }
            //for each danger curse, re link the descriptor from all curse descriptor in the scriptable
            for (int i = 0; i < additionalDanger.Count; i++)
            {
                additionalDanger[i].RelinkCurseDescriptor();
            }
            if (childs == null)
            {
                childs = new List<CurseTreeNode>();
            }
            for (int i = 0; i < childsID.Count; i++)
            {
                // childsID holds nodeIndex values, which are positions in allNode.
                childs.Add(allNode[childsID[i]]);
            }
            if (parents == null)
            {
                parents = new List<CurseTreeNode>();
            }
            for (int i = 0; i < parentsID.Count; i++)
            {
                parents.Add(allNode[parentsID[i]]);
            }
        }

		/// <summary>
		/// An extra danger choice attached to a node, saved by descriptor ID in the same way as the
		/// node's own danger.
		/// </summary>
		[Serializable]
		public class DangerInfo : ISaveCallbackReceiver
		{
			[NonSerialized]
			public CursesList.CurseDescriptor dangerDescriptor;
			public bool isNullify;

            [HideInInspector]
			public string dangerDescriptorID;

			public CursesList.CurseDescriptor DangerDescriptor
			{
				get
				{
					if (isNullify)
					{
						return SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.nullifyCurse;
					}
					else
					{
						return dangerDescriptor;
					}
				}
			}

			/// <summary>
			/// Unlike the node's own IDs, this one is written whatever the unlock state.
			/// </summary>
			public void OnBeforeSave()
			{
				dangerDescriptorID = dangerDescriptor != null ? dangerDescriptor.CurseDescriptorIndex : "";
			}
			public void OnAfterLoad() { }
			public void RelinkCurseDescriptor()
			{
				//re link the descriptor from all curse descriptor in the scriptable
				dangerDescriptor = dangerDescriptorID != "" ? SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.GetDescriptor(dangerDescriptorID) : null;
			}
		}
    }
    #endregion
    #region CurseSave
    /// <summary>
    /// Wraps the flat node list for the save system. OnBeforeSave turns descriptors into IDs, and
    /// OnAfterLoad turns the IDs back into descriptors and links.
    /// </summary>
    [Serializable]
    public class CurseTreeSave : ISaveCallbackReceiver
    {
        public List<CurseTreeNode> allNodes;
        /// <summary>
        /// Each node receives the same allNodes list, so the saved indexes resolve against
        /// positions in it.
        /// </summary>
        public void OnAfterLoad()
        {

            foreach (CurseTreeNode node in allNodes)
            {
                node.RelinkCurseDescriptor(ref allNodes);
            }
        }
        public void OnBeforeSave()
        {
            foreach (CurseTreeNode node in allNodes)
            {
                node.OnBeforeSave();
            }
        }
    }
    #endregion

    #endregion
    #region vars
    /// <summary>
    /// Tree generation settings.
    /// </summary>
    public CursesTreeGenerationData generationSettings;
    /// <summary>
    /// Indexed by branch. Entry 0 of each list is the root, and every traversal starts from it.
    /// </summary>
    List<List<CurseTreeNode>> curseTreeNodes = new List<List<CurseTreeNode>>();
    /// <summary>
    /// Nodes with a negative branch index; in this class the list is filled only by
    /// ApplyLoadedData.
    /// </summary>
    List<CurseTreeNode> dangerTreeNodes = new List<CurseTreeNode>();
    /// <summary>
    /// Every node in creation order, so a node's position equals its nodeIndex.
    /// </summary>
    List<CurseTreeNode> allCurseTreeNodes = new List<CurseTreeNode>();
    /// <summary>
    /// Bias for the side choice in RecursivelyComputeHorizontalPos; it is reset to 0.5 before each
    /// branch is laid out.
    /// </summary>
    float directionRandomValue = .5f;
    public List<CurseTreeNode> DangerTreeNodes
    {
        get
        {
            return dangerTreeNodes;
        }
    }

    public List<List<CurseTreeNode>> CurseTreeNodes
    {
        get
        {
            return curseTreeNodes;
        }
    }



    /// <summary>
    /// Reset to false whenever a tree is generated or loaded.
    /// </summary>
    public bool ItemPositionSelected{ get; set; }

    /// <summary>
    /// Has the node already built.
    /// </summary>
    public bool IsInit { get; private set; }

    /// <summary>
    /// Number of unlocked curses for each branch.
    /// </summary>
    int[] unlockedCurseCount;
    
    /// <summary>
    /// Number of unlocked danger curses.
    /// </summary>
    int unlockedDangerCurseCount;
    /// <summary>
    /// One array that RemainingCursesToUnlockCount reuses on every read.
    /// </summary>
    int[] remainingCursesToUnlockCount;

    public int CurseCount
    {
        get
        {
            return allCurseTreeNodes.Count;
        }
    }

    public int[] UnlockedCursesCount
    {
        get
        {
            return unlockedCurseCount;
        }
    }
    public int UnlockedDangerCursesCount
    {
        get
        {
            return unlockedDangerCurseCount;
        }
    }
    /// <summary>
    /// Recomputed on every read as branch node count minus unlocked count; for example, 8 nodes
    /// with 3 unlocked gives 5. UpdateCurseUnlockCount must have run first, because the array
    /// length comes from unlockedCurseCount. Every caller gets the same array, and the next read
    /// overwrites it.
    /// </summary>
    public int[] RemainingCursesToUnlockCount
    {
        get
        {
            if (remainingCursesToUnlockCount == null)
            {
                remainingCursesToUnlockCount = new int[unlockedCurseCount.Length];
            }
            for (int i = 0; i < remainingCursesToUnlockCount.Length; i++)
            {
                remainingCursesToUnlockCount[i] = curseTreeNodes[i].Count - unlockedCurseCount[i];
            }
            return remainingCursesToUnlockCount;
        }
    }


    /// <summary>
	/// Should Draw Curse affect the genration of the tree
	/// </summary>
    public bool ShouldDrawNewCurses { get; set; } = true;

    /// <summary>
    /// the random generator
    /// </summary>
    System.Random currentRandom;
    #endregion

    #region awake
    /// <summary>
    /// Hooks the end of prepooling so the curse list's common content is preloaded once pooling
    /// finishes.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        LoadSchedulerNotifier.OnPrepoolEnd += LoadSchedulerNotifier_OnPrepoolEnd;
	}

    /// <summary>
    /// Runs only in play mode. Exceptions are logged, so a failing preload does not escape the
    /// event handler.
    /// </summary>
    private void LoadSchedulerNotifier_OnPrepoolEnd()
    {
        try
        {
            if (Application.isPlaying)
            {
                SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.PreloadCommonContent();
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Pooling - Cannot preload CursesList dependencies :\n" + e);
        }
    }

    #endregion
    #region generation
    /// <summary>
    /// Build all curse tree based on parameters.
    /// </summary>
    public void GenerateTrees()
    {
        for (int i = 0; i < curseTreeNodes.Count; i++)
        {
            if (curseTreeNodes[i] != null)
            {
                curseTreeNodes[i].Clear();
            }
        }
        curseTreeNodes.Clear();
        dangerTreeNodes.Clear();
        allCurseTreeNodes.Clear();

        // AssignCurseToNode calls this again before drawing; tree generation here sets no
        // descriptors.
        SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.ReinitCursesQuantity();

        for (int i = 0; i < generationSettings.curseMainBranchSettings.Count; i++)
        {
            GenerateMainBranchTree(i, generationSettings.curseMainBranchSettings[i]);
        }
        
        // Danger marking must come after all branches exist, because it picks from the flat list
        // across branches. The counts are updated last so the cached values match the new tree.
        SelectCursesWithDanger();

        UpdateCurseUnlockCount();

        ItemPositionSelected = false;
        IsInit = true;
    }
    /// <summary>
    /// Build One bonus branch tree.
    /// </summary>
    /// <param name="mainBranchIndex">Index of the branch in the settings</param>
    /// <param name="setting">Settings for this branch</param>
    public void GenerateMainBranchTree(int mainBranchIndex, CursesTreeGenerationData.CurseMainBranchSettings setting)
    {
        // GenerateTrees passes indices 0, 1, 2 and so on in order, so one Add is enough to create
        // this branch's list.
        if (curseTreeNodes.Count <= mainBranchIndex)
        {
            curseTreeNodes.Add(new List<CurseTreeNode>());
        }
        
        List<CurseTreeNode> possibleCurse = new List<CurseTreeNode>();
        CurseTreeNode lastNode = null;


        // The main path is a chain of mainPathdepth Bonus nodes, each a child of the previous one,
        // at depths 0 to mainPathdepth - 1. The root and the final node are never candidates for
        // side nodes.
        for (int i = 0; i < setting.mainPathdepth; i++)
        {
            CurseTreeNode newNode = new CurseTreeNode(CurseTreeNode.CurseType.Bonus, lastNode, mainBranchIndex, allCurseTreeNodes.Count);
            curseTreeNodes[mainBranchIndex].Add(newNode);
            allCurseTreeNodes.Add(newNode);
            if (i != 0 && i != setting.mainPathdepth - 1)
            {
                possibleCurse.Add(newNode);
            }
            newNode.inMainBranch = true;
            if (i == 0)
            {
                newNode.nodeType = CurseTreeNode.NodeType.Root;
            }
            else if (i == setting.mainPathdepth - 1)
            {
                newNode.nodeType = CurseTreeNode.NodeType.Final;
            }
            lastNode = newNode;
        }
        // Picks a random candidate parent and removes it, so this loop gives each node at most one
        // side child, then attaches a new Bonus node. The new node becomes a candidate if its
        // depth is below maxSubBranchDepth. Example: with mainPathdepth 4, curseCount 6 and
        // maxSubBranchDepth 3, the depth-1 and depth-2 main nodes start as candidates. A side
        // child of the depth-1 node (depth 2) becomes a candidate, a child at depth 3 does not,
        // and the loop stops after two side nodes.
        while (curseTreeNodes[mainBranchIndex].Count != setting.curseCount && possibleCurse.Count != 0)
        {
            int rand = UnityEngine.Random.Range(0, possibleCurse.Count);
            CurseTreeNode parentNode = possibleCurse[rand];
            possibleCurse.RemoveAt(rand);
            CurseTreeNode newNode = new CurseTreeNode(CurseTreeNode.CurseType.Bonus, parentNode, mainBranchIndex, allCurseTreeNodes.Count);
            curseTreeNodes[mainBranchIndex].Add(newNode);
            allCurseTreeNodes.Add(newNode);
            if (newNode.depth < generationSettings.curseMainBranchSettings[mainBranchIndex].maxSubBranchDepth)
            {
                possibleCurse.Add(newNode);
            }
        }
    }


    /// <summary>
    /// Only changes curseType; depth stays as it was built. The count is drawn in [min, max]
    /// inclusive, since the integer Random.Range excludes its upper bound. Exactly one Final node
    /// across all branches becomes Danger and uses one of the count; the rest go to random nodes
    /// that are neither roots nor finals.
    /// </summary>
    public void SelectCursesWithDanger()
    {
        int dangerCurseCount = UnityEngine.Random.Range(generationSettings.GetMinDangerCurseCount(), generationSettings.GetMaxDangerCurseCount() + 1);
        //Place le danger dans des curses et retire l'item en question
        List<CurseTreeNode> possibleCurseWithDanger = new List<CurseTreeNode>();
        possibleCurseWithDanger.AddRange(allCurseTreeNodes);

        List<CurseTreeNode> possibleCurseWithDangerAndWithBonus = new List<CurseTreeNode>();

        // Removing at i and stepping i back keeps the element that slides into slot i from being
        // skipped. Depth-0 roots are dropped, and Final nodes are moved to their own list.
        for (int i = 0; i < possibleCurseWithDanger.Count; i++)
        {
            if (possibleCurseWithDanger[i].depth == 0)
            {
                possibleCurseWithDanger.RemoveAt(i);
                i--;
            }
            else if (possibleCurseWithDanger[i].nodeType == CurseTreeNode.NodeType.Final)
            {
                possibleCurseWithDangerAndWithBonus.Add(possibleCurseWithDanger[i]);
                possibleCurseWithDanger.RemoveAt(i);
                i--;
            }
        }

        int newRand = UnityEngine.Random.Range(0, possibleCurseWithDangerAndWithBonus.Count);
        possibleCurseWithDangerAndWithBonus[newRand].curseType = CurseTreeNode.CurseType.Danger;
        dangerCurseCount--;

        // Each picked node is removed from the candidates, so no node is chosen twice.
        for (; dangerCurseCount != 0; dangerCurseCount--)
        {
            int rand = UnityEngine.Random.Range(0, possibleCurseWithDanger.Count);
            possibleCurseWithDanger[rand].curseType = CurseTreeNode.CurseType.Danger;
            possibleCurseWithDanger.RemoveAt(rand);
        }

    }
    /// <summary>
    /// Compute the horizontal index of each node base on the direction all there node, to have a readble tree.
    /// </summary>
    /// <param name="branchIndex">Branch to compute the pos, negative values are for the danger tree.</param>
    public void ComputeBranchHoritontalPos(int branchIndex)
    {
        // Both tables are sized max depth + 1 so a node's depth can index them. A branch uses its
        // own direction setting; the danger tree uses dangerMaxLevel and starts at its first node
        // with direction 1.
        if (branchIndex >= 0)
        {
            int[] leftPosByDepth, rightPosByDepth;
            int nbLeveltree = GetMaxBranchDepth(branchIndex);
            leftPosByDepth = new int[nbLeveltree + 1];
            rightPosByDepth = new int[nbLeveltree + 1];
            directionRandomValue = .5f;
            RecursivelyComputeHorizontalPos(CurseTreeNodes[branchIndex][0], generationSettings.curseMainBranchSettings[branchIndex].direction, ref leftPosByDepth, ref rightPosByDepth);
        }
        else
        {
            int[] leftPosByDepth, rightPosByDepth;
            int nbLeveltree = generationSettings.dangerMaxLevel;
            leftPosByDepth = new int[nbLeveltree + 1];
            rightPosByDepth = new int[nbLeveltree + 1];
            directionRandomValue = .5f;
            RecursivelyComputeHorizontalPos(DangerTreeNodes[0], 1, ref leftPosByDepth, ref rightPosByDepth);
        }
    }


    /// <summary>
    /// Get the biggest depth a node in this branch
    /// </summary>
    /// <param name="branchIndex"></param>
    /// <returns></returns>
    int GetMaxBranchDepth(int branchIndex)
    {
        int maxDepth = 0;
        for (int i = 0; i < CurseTreeNodes[branchIndex].Count; i++)
        {
            if (CurseTreeNodes[branchIndex][i].depth > maxDepth)
                maxDepth = CurseTreeNodes[branchIndex][i].depth;
        }
        return maxDepth;
    }
    /// <summary>
    /// //Use childNodes on more time to ensure recusivity
    /// </summary>
    /// <param name="node">a node of the branch</param>
    /// <param name="direction">the current direction</param>
    /// <param name="leftPosByDepth"></param>
    /// <param name="rightPosByDepth"></param>
    void RecursivelyComputeHorizontalPos(CurseTreeNode node, int direction, ref int[] leftPosByDepth, ref int[] rightPosByDepth)
    {
        // A main-path node takes column 0 and bumps both sides' counters at its depth, so side
        // nodes at that depth start from column 1. At a fork with direction 0, a side is drawn.
        // From 0.5, choosing -1 raises the bias to 1.0, which Random.value cannot exceed, so the
        // next fork goes to 1 and brings the bias back to 0.5. Choosing 1 first lowers it to 0, so
        // the next fork almost always goes to -1. The sides therefore alternate after each free
        // draw.
        int curDir = direction;
        if (node.inMainBranch)
        {
            node.horizontalIndex = 0;
            leftPosByDepth[node.depth]++;
            rightPosByDepth[node.depth]++;
            if (direction == 0 && node.childs.Count > 1)
            {
                curDir = UnityEngine.Random.value > directionRandomValue ? -1 : 1;
                if (curDir == -1)
                {
                    directionRandomValue += .5f;
                }
                else
                {
                    directionRandomValue -= .5f;
                }
                UnityEngine.Mathf.Clamp(directionRandomValue, 0, 1);
            }
        }
        // A side node draws its column from the counter table of its own side.
        int[] usedTab = curDir < 0 ? leftPosByDepth : rightPosByDepth;

        if (!node.inMainBranch)
        {
            node.direction = curDir;
            // The column is the larger of the side counter and the parent's column, with a zero
            // counter taking the parent's column; the counter is then bumped. For example, with
            // counter 1 and parent column 2, the node gets 2 and the counter becomes 3, so a later
            // sibling at that depth gets 3.
            if (usedTab[node.depth] == 0 || (node.parents.Count != 0 && usedTab[node.depth] < node.parents[0].horizontalIndex))
            {
                usedTab[node.depth] = node.parents[0].horizontalIndex;
            }
            node.horizontalIndex = usedTab[node.depth];

            usedTab[node.depth]++;
        }
        else
        {
            node.direction = 0;
        }


        // For main-path nodes built by GenerateMainBranchTree, child 0 is the next main-path node,
        // because it is created first, and it keeps the incoming direction. Other children, and
        // all children of side nodes, take curDir.
        for (int i = 0; i < node.childs.Count; i++)
        {
            RecursivelyComputeHorizontalPos(node.childs[i], node.inMainBranch && i == 0 ? direction : curDir, ref leftPosByDepth, ref rightPosByDepth);
        }
    }

    #endregion
    #region Assigning
    /// <summary>
    /// The seeded generator drives SelectCurse, ChoiceCursesLevelType and SelecteFinalCurseForNode.
    /// Tree shape and visual variants use UnityEngine.Random, so the seed fixes only the descriptor
    /// draws. currentRandom stays null until this is called, so it must run before any draw.
    /// </summary>
    public void SetRandomSeed(int randomSeed)
    {
        currentRandom = new System.Random(randomSeed);
    }
    /// <summary>
    /// Assign all curse at the end of generation.
    /// </summary>
    public void AssignCurseToNode(List<CurseTreeNode> nodeToAssign)
    {
        // Draws once per generation: the method exits while the flag is false and clears it at the
        // end, so it must be set true again before the next draw.
        if (!ShouldDrawNewCurses) return;

        SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.ReinitCursesQuantity();

        //Update curses desc from previous generations
        for (int i = 0; i < allCurseTreeNodes.Count; i++)
        {
            if (allCurseTreeNodes[i].isUnlock)
            {
                if(allCurseTreeNodes[i].Descriptor != null)
                {
                    allCurseTreeNodes[i].Descriptor.CurrentQuantity--;
                }
                if(allCurseTreeNodes[i].DangerDescriptor != null)
                {
                    allCurseTreeNodes[i].DangerDescriptor.CurrentQuantity--;
                }
                if (allCurseTreeNodes[i].additionalDanger != null)
                {
                    for (int j = 0; j < allCurseTreeNodes[i].additionalDanger.Count; j++)
                    {
                        if(allCurseTreeNodes[i].additionalDanger[j] != null && allCurseTreeNodes[i].additionalDanger[j].DangerDescriptor != null)
                        {
                            allCurseTreeNodes[i].additionalDanger[j].DangerDescriptor.CurrentQuantity--;
                        }
                    }
                }
            }
        }

        // Nodes draw in list order as non-danger picks, and each successful pick lowers that
        // curse's quantity, which can change later weights.
        for (int i = 0; i < nodeToAssign.Count; i++)
        {
            SelectCurseForNode(nodeToAssign[i], false);
        }
        ShouldDrawNewCurses = false;

    }

    /// <summary>
    /// The level is the node's depth for Danger nodes and depth + 1 for Bonus nodes, so a depth-2
    /// Bonus node draws at level 3. forceLevel replaces it when retrying lower.
    /// </summary>
    void SelectCurseForNode(CurseTreeNode node, bool isDanger, List<CursesList.CurseDescriptor> excludeNodes = null, int forceLevel = -1)
    {
        int branchIndex = node.branchIndex;
        int level = node.curseType == CurseTreeNode.CurseType.Danger ? node.depth : node.depth + 1;
        if (forceLevel > -1) level = forceLevel;

        List<CursesList.CurseDescriptor> forcedCurses = new List<CursesList.CurseDescriptor>();
        // Curses forced by the run scenario for this branch and level take priority over the
        // general list.
        SingletonNoEdit<RunModelerManager>.singleton.FillForcedCursesFromScenario(branchIndex, level, true, true, true, ref forcedCurses);

        // Falls back to the list's possible curses, stepping the level down until a list is
        // non-empty. If level 0 is reached, the list stays empty and SelectCurse returns null.
        while (forcedCurses.Count <= 0 && level > 0)
        {
            forcedCurses = SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.GetPossibleBonusCurse(branchIndex, level);
            if (forcedCurses.Count == 0)
            {
                level -= 1;
            }
        }

        CursesList.CurseDescriptor curDescr = SelectCurse(forcedCurses, level, isDanger, excludeNodes);
        // Branch -1 nodes, which are the temporary danger choices, store the pick as their danger;
        // all other nodes store it as their bonus.
        if (curDescr != null)
        {
            if (node.branchIndex == -1)
            {
                node.dangerDescriptor = curDescr;
            }
            else
            {
                node.bonusDescriptor = curDescr;
            }
        }
        else
        {
            // A failed pick retries one level lower, for example 3 then 2 then 1; the recursion
            // stops once level - 1 would reach 0.
            if (level - 1 > 0)
            {
                SelectCurseForNode(node, isDanger, excludeNodes, level - 1);
            }
        }
    }

	/// <summary>
	/// Draws again without exclusions; the quantity of the previous descriptor is not given back
	/// here.
	/// </summary>
	public void RerollCurseForNode(CurseTreeNode node, bool isDanger)
	{
		SelectCurseForNode(node, isDanger);
	}

    /// <summary>
    /// This is a weighted pick over curses that match the level type and world depth. Danger picks
    /// near a boss count as one world depth deeper. Excluded curses count neither in the total
    /// weight nor in the walk. A picked curse has its quantity decreased.
    /// </summary>
    CursesList.CurseDescriptor SelectCurse(List<CursesList.CurseDescriptor> curseList, int level, bool isDanger, List<CursesList.CurseDescriptor> excludeNodes = null)
    {
		float totalWeight = 0;

        // The level type is drawn once per call and filters both passes.
        ECurseLevelType levelType = ChoiceCursesLevelType(curseList, level);

        int worldDepth = DALevelManager.singleton.GetCurrentLevelDepth();
	    if(isDanger && DALevelManager.singleton.IsChunkBossOrLastShopBeforeBoss()) worldDepth += 1;

		for (int i = 0; i < curseList.Count; i++)
		{
			if(IsLevelInTreeCorrect(curseList[i], level, levelType) && IsWorldDepthCorrect(curseList[i], worldDepth) && (excludeNodes == null || !excludeNodes.Contains(curseList[i])))
                totalWeight += curseList[i].GetWeight(level, generationSettings);
		}
		// Both passes use the same filters, so the walk covers exactly the weight that was summed.
		// Example: eligible weights 2, 3 and 5 give a total of 10. A roll of 0.45 gives 4.5, the
		// running sums are 2 and then 5, so the second curse is picked. If nothing passes the
		// filters, no return is reached and the result is null.
		float rand = (float)currentRandom.NextDouble() * totalWeight;
		float currentWeight = 0.0f;
       
        for (int i = 0; i < curseList.Count; i++)
        {
            if (IsLevelInTreeCorrect(curseList[i], level, levelType) && IsWorldDepthCorrect(curseList[i], worldDepth))
            {
                if (excludeNodes == null || !excludeNodes.Contains(curseList[i]))
                {
                    currentWeight += curseList[i].GetWeight(level, generationSettings);
                    if (rand <= currentWeight)
                    {
                        curseList[i].CurrentQuantity--;
                        return curseList[i];
                    }
                }
            }
        }
        return null;

    }

    /// <summary>
    /// Inclusive at both ends: a range of (2, 4) accepts world depths 2, 3 and 4. Curses without
    /// the flag pass at any depth.
    /// </summary>
    static bool IsWorldDepthCorrect(CursesList.CurseDescriptor curse, int currentWorldDepth)
    {
        if (curse.onlyAtSpecificWorldDepth)
        {
            return curse.worldDepth.x <= currentWorldDepth && currentWorldDepth <= curse.worldDepth.y;
        }
        else
        {
            return true;
        }
    }

	/// <summary>
	/// A curse without useTreeLevel passes at any level. Otherwise it needs a base or additional
	/// level on the chosen side only.
	/// </summary>
	bool IsLevelInTreeCorrect(CursesList.CurseDescriptor curse, int level, ECurseLevelType levelType)
    {
        if (curse.useTreeLevel)
        {
            if((levelType == ECurseLevelType.CURRENT_LEVEL && HasEqualsLevel(curse, level)) 
            || (levelType == ECurseLevelType.LOWER_LEVEL && HasLowerLevel(curse, level))
            || (levelType == ECurseLevelType.HIGHER_LEVEL && HasHigherLevel(curse, level)))
            {
                return true;
            }
            
        }
        else
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each curse lands in one bucket: higher is tested first, then lower, otherwise current. A
    /// curse with levels 2 and 5 at level 3 therefore counts as higher. When some curse sits at the
    /// current level, the total is 1, but lower and higher are still tested first; lowerLevelChance
    /// 20 and higherLevelChance 30 give 20% lower, 30% higher and 50% current. Without a
    /// current-level curse, the total is the sum of the chances present, so a single present side
    /// is always chosen. An empty list returns CURRENT_LEVEL.
    /// </summary>
    ECurseLevelType ChoiceCursesLevelType(List<CursesList.CurseDescriptor> curseList, int level)
    {
        //go check the curse list and return a bool assumption fonction of the curses found in the list 
        bool hasCurseInCurrentLevel = false;
        bool hasCurseInLowerLevel = false;
        bool hasCurseInHigherLevel = false;


        for (int i = 0; i < curseList.Count; i++)
        {
            if (HasHigherLevel(curseList[i], level))
            {
                hasCurseInHigherLevel = true;
            }
            else if (HasLowerLevel(curseList[i], level))
            {
                hasCurseInLowerLevel = true;
            }
            else
            {
                hasCurseInCurrentLevel = true;
            }
        }
        

        //choice between all possibilities
        float totalChance = 0;
        if (hasCurseInCurrentLevel)
        {
            totalChance = 1;
        }
        else 
        {
            if(hasCurseInLowerLevel)
            {
                totalChance += generationSettings.lowerLevelChance / 100f;
            }
            if (hasCurseInHigherLevel)
            {
                totalChance += generationSettings.higherLevelChance / 100f;
            }
        }

        float randValue = (float)currentRandom.NextDouble() * totalChance;
        float currentChance = 0.0f;

        if (hasCurseInLowerLevel)
        {
            currentChance += generationSettings.lowerLevelChance / 100f;
            if (randValue <= currentChance)
            {
                return ECurseLevelType.LOWER_LEVEL;
            }
        }
        if (hasCurseInHigherLevel)
        {
            currentChance += generationSettings.higherLevelChance / 100f;
            if (randValue <= currentChance)
            {
                return ECurseLevelType.HIGHER_LEVEL;
            }
        }
        return ECurseLevelType.CURRENT_LEVEL;
    }

    /// <summary>
    /// True if the base level or any additional level is above the given level, so one curse can be
    /// both higher and lower.
    /// </summary>
    bool HasHigherLevel(CursesList.CurseDescriptor curse, int level)
    {
        if (curse.level > level)
        {
            return true;
        }
        if (curse.additionnalLevels != null)
        {
            for (int i = 0; i < curse.additionnalLevels.Length; i++)
            {
                if (curse.additionnalLevels[i] > level)
                {
                    return true;
                }
            }
        }
        return false;
    }
	/// <summary>
	/// True if the base level or any additional level equals the given level.
	/// </summary>
	bool HasEqualsLevel(CursesList.CurseDescriptor curse, int level)
	{
        if (curse.level == level)
        {
            return true;
        }

        if (curse.additionnalLevels != null)
        {
            for (int i = 0; i < curse.additionnalLevels.Length; i++)
            {
                if (curse.additionnalLevels[i] == level)
                {
                    return true;
                }
            }
        }
        return false;
    }
    bool HasLowerLevel(CursesList.CurseDescriptor curse, int level)
    {
        if (curse.level < level)
        {
            return true;
        }

        if (curse.additionnalLevels != null)
        {
            for (int i = 0; i < curse.additionnalLevels.Length; i++)
            {
                if (curse.additionnalLevels[i] < level)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A uniform pick from the branch's final bonus curses using the seeded generator; quantities
    /// are not changed here.
    /// </summary>
    void SelecteFinalCurseForNode(CurseTreeNode node)
    {
        List<CursesList.CurseDescriptor> curseDescList = SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.GetPossibleFinalBonusCurse(node.branchIndex);
        int rand = currentRandom.Next(0, curseDescList.Count);
        node.bonusDescriptor = curseDescList[rand];
    }
    #endregion
    #region traverseTree

    /// <summary>
    /// Walks from each branch root. Bonus counts cover every unlocked node in the branch, while the
    /// danger count is summed over all branches. Every branch list needs a root at index 0.
    /// </summary>
    public void UpdateCurseUnlockCount()
    {
        unlockedCurseCount = new int[curseTreeNodes.Count];
        unlockedDangerCurseCount = 0;
        for (int i = 0; i < curseTreeNodes.Count; i++)
        {
            int dangerCount = curseTreeNodes[i][0].GetUnlockCurseCount(CurseTreeNode.CurseType.Danger);
            unlockedCurseCount[i] = curseTreeNodes[i][0].GetUnlockCurseCount(CurseTreeNode.CurseType.Bonus);
            unlockedDangerCurseCount += dangerCount;
        }
    }
    /// <summary>
    /// Get the list of curses that can be unlock.
    /// </summary>
    /// <returns></returns>
    public List<CurseTreeNode> GetUnlockableCurses()
    {
        // A flat scan: a root stays unlockable until it is unlocked, and any other node becomes
        // unlockable once one of its parents is unlocked.
        List<CurseTreeNode> unlockableCurse = new List<CurseTreeNode>();
        
        for (int i = 0; i < allCurseTreeNodes.Count; i++)
        {
            if (allCurseTreeNodes[i].IsUnlockable())
            {
                unlockableCurse.Add(allCurseTreeNodes[i]);
            }
        }
        return unlockableCurse;
    }

    /// <summary>
    /// Get the list of unlocked bonus curse descriptor of all the curse tree.
    /// </summary>
    /// <returns></returns>
    public Dictionary<CursesList.CurseDescriptor, int> GetUnlockedBonus()
    {
        // Keys are descriptor instances; each value is how many unlocked nodes hold that
        // descriptor, reached only through unlocked ancestors.
        Dictionary<CursesList.CurseDescriptor, int> uList = new Dictionary<CursesList.CurseDescriptor, int>();
        for (int i = 0; i < curseTreeNodes.Count; i++)
        {
            GetCurseDescriptorRecursively(curseTreeNodes[i][0], ref uList, CurseTreeNode.CurseType.Bonus);
        }
        return uList;
    }

    /// <summary>
    /// Get the list of unlocked bonus curse descriptor of a single curse tree.
    /// </summary>
    /// <param name="branchIndex"></param>
    /// <returns></returns>
    public Dictionary<CursesList.CurseDescriptor, int> GetUnlockedBonus(int branchIndex)
    {
        Dictionary<CursesList.CurseDescriptor, int> uList = new Dictionary<CursesList.CurseDescriptor, int>();

        // An index past the last branch gives an empty dictionary.
        if (branchIndex >= curseTreeNodes.Count)
        {
            return uList;
        }
        GetCurseDescriptorRecursively(curseTreeNodes[branchIndex][0], ref uList, CurseTreeNode.CurseType.Bonus);
        return uList;
    }
    /// <summary>
    /// Get the list of unlocked danger curse descriptor of all the curse tree.
    /// </summary>
    /// <returns></returns>
    public Dictionary<CursesList.CurseDescriptor, int> GetUnlockedDanger()
    {
        // Uses DangerDescriptor, so a nullified node counts the nullify curse, and each node's
        // additional dangers are counted too.
        Dictionary<CursesList.CurseDescriptor, int> uList = new Dictionary<CursesList.CurseDescriptor, int>();
        for (int i = 0; i < curseTreeNodes.Count; i++)
        {
            GetCurseDescriptorRecursively(curseTreeNodes[i][0], ref uList, CurseTreeNode.CurseType.Danger);
        }

        return uList;
    }

    /// <summary>
    /// Get the first danger possibilie in the tree at a specified level
    /// </summary>
    /// <param name="level"></param>
    public CurseTreeNode GetFirstUnlockableDangerAtLevel(int level)
    {
        // The level is clamped to the last danger level; for example, with dangerMaxLevel 5, level
        // 7 becomes 4.
        if (level >= generationSettings.dangerMaxLevel)
        {
            level = generationSettings.dangerMaxLevel - 1;
        }

        for (int i = 0; i < dangerTreeNodes.Count; i++)
        {
            // Starts only from the main-branch danger node at that depth; GetFirstUnlockableDanger
            // then searches its same-depth children.
            if (dangerTreeNodes[i].inMainBranch && dangerTreeNodes[i].depth == level)
            {
                return GetFirstUnlockableDanger(dangerTreeNodes[i]);
            }
        }
        return null;
    }

    /// <summary>
    /// Get all possible danger curse at specified level
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public List<CurseTreeNode> GetUnlockableDangerAtLevel(int level)
    {
        // Unlike GetFirstUnlockableDangerAtLevel, this lists every locked danger node at that
        // depth, whether it is on the main branch or not.
        List<CurseTreeNode> uList = new List<CurseTreeNode>();
        if (level >= generationSettings.dangerMaxLevel)
        {
            level = generationSettings.dangerMaxLevel - 1;
        }
        for (int i = 0; i < dangerTreeNodes.Count; i++)
        {
            if (dangerTreeNodes[i].depth == level)
            {
                if (!dangerTreeNodes[i].isUnlock)
                    uList.Add(dangerTreeNodes[i]);
            }
        }
        return uList;
    }
    /// <summary>
    /// Check whether a danger curse can be unlocked at specified level
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public bool HasUnlockableDangerAtLevel(int level)
    {
        // Same clamp and scan as GetUnlockableDangerAtLevel, but it stops at the first locked
        // node.
        if (level >= generationSettings.dangerMaxLevel)
        {
            level = generationSettings.dangerMaxLevel - 1;
        }
        for (int i = 0; i < dangerTreeNodes.Count; i++)
        {
            if (dangerTreeNodes[i].depth == level)
            {
                if (!dangerTreeNodes[i].isUnlock)
                    return true;
            }
        }
        return false;
    }

    public List<CurseTreeNode> GetDangerNodesForNode(CurseTreeNode node)
    {
        List<CurseTreeNode> dangerNodeList = new List<CurseTreeNode>();
        List<CursesList.CurseDescriptor> excludeNodes = new List<CursesList.CurseDescriptor>();
        // Only Danger nodes get choices; any other node gets an empty list.
        if (node.curseType == CurseTreeNode.CurseType.Danger)
        {
            // The choice count is evaluated for the first player's controller, or for null when no
            // player exists.
            int dangerChoiceCount = generationSettings.dangerChoiceCountHandle.GetValue(PlayerSpawner.GetFirstPlayer()?.controller);
            for (int i = 0; i < dangerChoiceCount; i++)
            {
                // A temporary node with branch -1, so SelectCurseForNode stores the pick as its
                // danger. It shares the host's nodeIndex and is not added to any manager list
                // here. With no parent the constructor sets depth 0, so the host's depth is copied
                // afterwards and the draw uses the host's level.
                CurseTreeNode dangerNode = new CurseTreeNode(CurseTreeNode.CurseType.Danger, null, -1, node.nodeIndex);
                dangerNode.depth = node.depth;
                SelectCurseForNode(dangerNode, true, excludeNodes);
                dangerNodeList.Add(dangerNode);
                // Each drawn descriptor joins the exclusions, so the choices differ from one
                // another. A failed pick still adds a node, with a null descriptor.
                if(dangerNode.dangerDescriptor != null)
                {
                    excludeNodes.Add(dangerNode.dangerDescriptor);
                }
            }
        }
        return dangerNodeList;
    }

    /// <summary>
    /// Depth-first: returns the node itself if it is locked, otherwise the first locked node found
    /// through children at the same depth. Children one depth deeper are skipped, and the result is
    /// null when everything reachable is unlocked.
    /// </summary>
    CurseTreeNode GetFirstUnlockableDanger(CurseTreeNode currentNode)
    {
        if (!currentNode.isUnlock)
        {
            return currentNode;
        }
        for (int i = 0; i < currentNode.childs.Count; i++)
        {
            if (currentNode.childs[i].depth == currentNode.depth)
            {
                CurseTreeNode unlockableNode = GetFirstUnlockableDanger(currentNode.childs[i]);
                if (unlockableNode != null)
                {
                    return unlockableNode;
                }
            }
        }
        return null;
    }
    #endregion
    #region AltarRequire

    public bool HasUnlockAllCurseOfBranch(string groupName)
    {
        // GetBranchIndexFromName returns 0 for an unknown name, so that case checks branch 0.
        int branchIndex = GetBranchIndexFromName(groupName);
        return HasUnlockAllCurseOfBranch(branchIndex);
    }
    public bool HasUnlockAllCurseOfBranch(int branchIndex)
    {
        // Compares every node under the root with the cached Bonus count, which also covers every
        // unlocked node in the branch whatever its type.
        int max = 0;
        CountNodeInBranchRecursively(curseTreeNodes[branchIndex][0], ref max);
        return unlockedCurseCount[branchIndex] == max;
    }

    /// <summary>
    /// Also true when nothing is unlocked anywhere.
    /// </summary>
    public bool HasOnlyCurseOfGroup(string groupName)
    {
        int branchIndex = GetBranchIndexFromName(groupName);
        for (int i = 0; i < unlockedCurseCount.Length; i++)
        {
            if (unlockedCurseCount[i] > 0 && i != branchIndex)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Every listed group needs at least one unlocked curse, and an empty list gives true. Unknown
    /// names map to branch 0.
    /// </summary>
    public bool HasOneCurseOf(List<string> groups)
    {
        foreach (string group in groups)
        {
            int branchIndex = GetBranchIndexFromName(group);
            if (unlockedCurseCount[branchIndex] == 0)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Matches an unlocked node whose bonus descriptor has this ID; danger descriptors are not
    /// checked.
    /// </summary>
    public bool HasCurse(string id)
    {
        foreach (CurseTreeNode node in allCurseTreeNodes)
        {
            if (node != null)
            {
                if (node.Descriptor != null)
                {
                    if (node.Descriptor.CurseDescriptorIndex == id && node.isUnlock)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    #endregion
    #region getter
    /// <summary>
    /// Get the biggest depth of all the node in the branche tree.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public int GetDepthForBranchIndex(int index)
    {
        // Same scan as GetMaxBranchDepth, exposed publicly.
        int max = 0;
        foreach (CurseTreeNode node in curseTreeNodes[index])
        {
            if (node.depth > max)
            {
                max = node.depth;
            }
        }
        return max;
    }
    /// <summary>
    /// Get the branch index from the string name.
    /// </summary>
    /// <param name="branchName"></param>
    /// <returns></returns>
    int GetBranchIndexFromName(string branchName)
    {
        // The first matching name wins, and 0 is returned when nothing matches.
        int branchIndex = 0;
        for (int i = 0; i < generationSettings.curseMainBranchSettings.Count; i++)
        {
            if (generationSettings.curseMainBranchSettings[i].branchName == branchName)
            {
                branchIndex = i;
                break;
            }
        }
        return branchIndex;
    }
    /// <summary>
    /// Get the branch name from the index.
    /// </summary>
    /// <param name="branchIndex"></param>
    /// <returns></returns>
    string GetBranchNameFromIndex(int branchIndex)
    {
        // -1, used by danger nodes, and any index outside the settings give null.
        if (branchIndex >= 0 && branchIndex < generationSettings.curseMainBranchSettings.Count)
        {
            return generationSettings.curseMainBranchSettings[branchIndex].branchName;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Counts the node itself plus all of its descendants, locked or not.
    /// </summary>
    void CountNodeInBranchRecursively(CurseTreeNode node, ref int nbNodes)
    {
        for (int i = 0; i < node.childs.Count; i++)
        {
            CountNodeInBranchRecursively(node.childs[i], ref nbNodes);
        }
        nbNodes += 1;
    }

    /// <summary>
    /// Descends only through unlocked nodes, so a locked node hides its whole subtree, unlike the
    /// node's own GetUnlockCurseCount. Additional dangers are counted only when the node's main
    /// danger is present.
    /// </summary>
    void GetCurseDescriptorRecursively(CurseTreeNode node, ref Dictionary<CursesList.CurseDescriptor, int> descrList, CurseTreeNode.CurseType type)
    {

        CursesList.CurseDescriptor desc = type == CurseTreeNode.CurseType.Bonus ? node.Descriptor : node.DangerDescriptor;
        if (node.isUnlock)
        {
            if (desc != null)
            {
                if (descrList.ContainsKey(desc))
                {
                    descrList[desc] += 1;
                }
                else
                {
                    descrList.Add(desc, 1);
                }
                if (type == CurseTreeNode.CurseType.Danger)
                {
                    for (int i = 0; i < node.additionalDanger.Count; i++)
                    {
                        if (node.additionalDanger[i].DangerDescriptor != null)
                        {
                            desc = node.additionalDanger[i].DangerDescriptor;
                            if (descrList.ContainsKey(desc))
                            {
                                descrList[desc] += 1;
                            }
                            else
                            {
                                descrList.Add(desc, 1);
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < node.childs.Count; i++)
            {
                GetCurseDescriptorRecursively(node.childs[i], ref descrList, type);
            }
        }
    }

    /// <summary>
    /// Get the total unlocked curse descriptor.
    /// </summary>
    /// <param name="addDangerCurse"></param>
    /// <returns></returns>
    public int GetUnlockCurseCount(bool addDangerCurse = true)
    {
        // Sums the cached counts, so the result reflects the tree at the last
        // UpdateCurseUnlockCount call.
        int count = 0;
        for (int i = 0; i < unlockedCurseCount.Length; i++)
        {
            count += unlockedCurseCount[i];
        }
        if (addDangerCurse)
        {
            count += unlockedDangerCurseCount;
        }
        return count;
    }

    /// <summary>
    /// Get the Node that has the corresponding descriptor.
    /// </summary>
    /// <param name="descriptor"></param>
    /// <returns></returns>
    public CurseTreeNode GetNodeFromDescriptor(CursesList.CurseDescriptor descriptor)
    {
        // Compares by reference and returns the first match in flat order. DangerDescriptor is
        // used, so passing the nullify curse finds the first nullified node.
        foreach (CurseTreeNode node in allCurseTreeNodes)
        {
            if (node.Descriptor == descriptor || node.DangerDescriptor == descriptor)
            {
                return node;
            }
        }
        return null;
    }


    #endregion
    #region save system

    /// <summary>
    /// Reload all the curse tree from the save.
    /// </summary>
    public void ApplyLoadedData()
    {
        DA_GameplayDatasSave data = (SaveManager.GetAllSavedData() as MultiSlotSavedData).GetCurrentSlotData<DA_GameplayDatasSave>();

        // With nothing saved, the current tree and IsInit are left as they are.
        if (data == null ||
            data.curseTreeSave == null ||
            data.curseTreeSave.allNodes == null ||
            data.curseTreeSave.allNodes.Count == 0)
        {
            return;
        }

        for (int i = 0; i < curseTreeNodes.Count; i++)
        {
            if (curseTreeNodes[i] != null)
            {
                curseTreeNodes[i].Clear();
            }
        }
        curseTreeNodes.Clear();
        dangerTreeNodes.Clear();
        allCurseTreeNodes.Clear();
        SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.ReinitCursesQuantity();
        CursesList.UnloadCurseIconRefs();
        // Takes the save's own list, so the manager and the save data share one list. Links and
        // descriptors are not rebuilt here; they must already be set on the nodes, which
        // CurseTreeSave.OnAfterLoad does.
        allCurseTreeNodes = data.curseTreeSave.allNodes;

        // Rebuilds the per-branch lists in flat order, so each root, created first, lands at entry
        // 0. The outer list grows to branchIndex + 1, and nodes with a negative index go to the
        // danger list.
        for (int i = 0; i < allCurseTreeNodes.Count; i++)
        {
            while (curseTreeNodes.Count <= allCurseTreeNodes[i].branchIndex)
            {
                curseTreeNodes.Add(new List<CurseTreeNode>());
            }
            if (allCurseTreeNodes[i].branchIndex >= 0)
            {
                curseTreeNodes[allCurseTreeNodes[i].branchIndex].Add(allCurseTreeNodes[i]);
            }
            else
            {
                dangerTreeNodes.Add(allCurseTreeNodes[i]);
            }
        }

        UpdateCurseUnlockCount();

        ItemPositionSelected = false;
        IsInit = true;
    }
    /// <summary>
    /// Fill the curse tree save with the current tree state for future saving.
    /// </summary>
    public void FillDataToSave()
    {
        // Stores a reference, not a copy, so later changes to nodes reach the save. Descriptor IDs
        // are written afterwards by CurseTreeSave.OnBeforeSave.
        DA_GameplayDatasSave data = (SaveManager.GetAllSavedData() as MultiSlotSavedData).GetCurrentSlotData<DA_GameplayDatasSave>();
        if (data.curseTreeSave == null)
        {
            data.curseTreeSave = new CurseTreeSave();
        }
        data.curseTreeSave.allNodes = allCurseTreeNodes;
    }


	/// <summary>
	/// Which side of a node's level a draw uses, chosen per draw by ChoiceCursesLevelType.
	/// </summary>
	public enum ECurseLevelType
	{
		LOWER_LEVEL,
		CURRENT_LEVEL,
		HIGHER_LEVEL
	}
    #endregion
}
