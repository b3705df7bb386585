/*
 * Drives the forge screen where the player picks a scythe transformation from a tree of nodes and
 * spends a collectible to switch to it. On enable it hooks the long-press validation events, finds
 * the player's melee fight component, builds the shared transform tree in ForgeSettings if it is
 * empty, and lays that tree onto the pre-placed node array. Selecting a node refreshes the
 * comparison display and enables the validation panel only when that node can transform. A
 * completed long press spends the collectible and runs SwitchWeapon, which moves the equipped
 * index, swaps upgrades and plays the transform animation, with SelectedNodeIndex and
 * EquipedNodeIndex shared by all these steps.
 */
using System.Collections.Generic;
using FMODUnity;
using MagicPooling;
using RoboRyanTron.SearchableEnum;
using NaughtyAttributes;
using Rewired;
using UnityEngine;
using DG.Tweening;
using TMPro;
using System;
using System.Linq;
using DefaultNamespace.General;
using Magic.Gameplay.Interface;
using MagicPixels;
using Magic.Gameplay.In_Game;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicEditor;
using MagicUI;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class ForgeTransformWeaponUI : MonoBehaviour
{
    public float verticalNodeOffset = 150f; 
    public float horizatontalNodeOffset = 75f; 

    public ForgeUI forgeUI; 

    public Animator animator;

    /// <summary>
    /// Serializable list of nodes with a current index; bought flags convert to and from a list of
    /// bools by position.
    /// </summary>
    [Serializable]
    public class WeaponTransformationTree
    {
        [Serializable]
        public class WeaponNodeInfo
        {
            

            public ForgeWeaponNodeUI AssociatedNode { get; set; }
            public int index; 
            public List<int> childIndex = new(); 
            public List<int> parentIndex = new(); 

            public int level; 

            //This is when we generate the test skill info
            public WeaponUpgradesList.WeaponTranformInfo info; 
            public bool alreadyBuyed = false;

        }

        public int currentWeaponIndex = 0;

        public WeaponNodeInfo GetCurrentWeaponInfo()
        {
            // currentWeaponIndex must lie within nodes; there is no bounds check.
            return nodes[currentWeaponIndex]; 
        }

        public List<WeaponNodeInfo> nodes = new List<WeaponNodeInfo>();

        public List<bool> GetAlreadyBuyedWeaponsInfo()
        {
            var res = new List<bool>();
            for (int i = 0; i < nodes.Count; i++)
            {
                res.Add(nodes[i].alreadyBuyed);
            }

            return res; 
        }

        internal void SetAlreadyBuyed(List<bool> alreadyBuyedWeapons)
        {
            if (alreadyBuyedWeapons == null)
                return; 

            // Copies only as many flags as both lists hold, so 3 flags on 5 nodes set nodes 0 to 2
            // and leave nodes 3 and 4 unchanged.
            for (int i = 0; i < alreadyBuyedWeapons.Count && i < nodes.Count; i++)
            {
                nodes[i].alreadyBuyed = alreadyBuyedWeapons[i]; 
            }
        }
    }
    /// <summary>
    /// Filled in order by DisplayTree, so a node's index is its position in the flattened tree and
    /// the array needs at least as many entries as there are levels in total.
    /// </summary>
    public ForgeWeaponNodeUI[] nodes; 

    public RectTransform[] links; 

    public GameObject arrowHolder; 


    public WeaponDetailTransformUI currentWeaponDisplay, selectedWeaponDisplay;

    public ForgeWeaponNodeUI CurrentSelectedNode { get; private set; }

    /// <summary>
    /// Both indices point into nodes; EquipedNodeIndex is the node whose level is marked
    /// isCurrentWeapon.
    /// </summary>
    public int SelectedNodeIndex { get; set; }
    public int EquipedNodeIndex { get; set; } 


    public CanvasGroup validationPanel;
    public DALongPressValidationUI goodSoulValidation;

    public GameAction[] onNodeSelected;

    public GameAction[] onTransformWeapon;

    private PlayerMeleeFightComponent fight;


    public Flag OldWeapon { get; private set; }
    public Flag NewWeapon { get; private set; }

    public void OnEnable()
    {
        goodSoulValidation.OnValidate += OnAddGoodSoul;
        goodSoulValidation.OnReleaseButton += forgeUI.OnReleaseGoodSoulButton;
        goodSoulValidation.OnBeginValidation += forgeUI.OnBeginGoodSoulValidation;
        goodSoulValidation.OnValidationBackToZero += forgeUI.OnGoodSoulValidationBackToZero;


        //We Take the player status
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player)
        {
            player.controller.TryGetSpecificBehavior(out fight);
        }

        // The tree is built once from the player's current weapon flag and reused on later
        // openings while it stays non-empty.
        if(SingletonScriptableObject<ForgeSettings>.Instance.ScytheTransformTree == null || SingletonScriptableObject<ForgeSettings>.Instance.ScytheTransformTree.Count == 0)
        {
            //We compute the tree
            SingletonScriptableObject<ForgeSettings>.Instance.BuildScytheTransformTree(fight.CurrentNormalWeaponFlag);
        }

        DisplayTree();
    }

    /// <summary>
    /// Set while DisplayTree's delayed reselection runs, so setup does not fire onNodeSelected.
    /// </summary>
    private bool disableNoSelectionAction = false; 


    public void OnDisable()
    {
        // Removes exactly the four handlers added in OnEnable, so re-enabling does not subscribe
        // them twice.
        goodSoulValidation.OnValidate -= OnAddGoodSoul;
        goodSoulValidation.OnReleaseButton -= forgeUI.OnReleaseGoodSoulButton;
        goodSoulValidation.OnBeginValidation -= forgeUI.OnBeginGoodSoulValidation;
        goodSoulValidation.OnValidationBackToZero -= forgeUI.OnGoodSoulValidationBackToZero;
    }

    public void OnAddGoodSoul()
    {

        //We check for the validation of the weapon upgrade and everything as well as the soul count
        if (PlayerData.instance.GetCollectibleCount(0, 1) > 0)
        {
            PlayerData.instance.SpendCollectible(0, 1); 

            forgeUI.UpdateCurrencyDisplay();


            if (forgeUI.onGoodSoulValidationActions != null) 
                forgeUI.onGoodSoulValidationActions.Execute(fight);

            SwitchWeapon();         
        }
    }


    private void SwitchWeapon()
    {
        goodSoulValidation.ReinitTimer(.7f);
        // Captured before fight is fetched again below.
        OldWeapon = fight.CurrentNormalWeaponFlag;
        NewWeapon = CurrentSelectedNode.TransformationInfo.scytheFlag;

        //We take the player again because we just switched to a new chapter
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player)
            player.controller.TryGetSpecificBehavior(out fight);

        // A default flag means the node has no scythe, so only the bought and current markers
        // further down change.
        if (fight && NewWeapon != default)
        {
            // The equipped node's upgrades are removed before the new node's are added at the end
            // of this block, so only one node's set stays applied.
            SingletonScriptableObject<ForgeSettings>.Instance.AddRemoveTransformationUpgrades(nodes[EquipedNodeIndex].TransformationInfo, nodes[EquipedNodeIndex].TransformationLevel, false);


            // Levels of the same scythe share a flag, so moving between them swaps upgrades only;
            // a real change keeps the weapon's level and spent currency.
            if (OldWeapon != NewWeapon)
            {
                fight.ChangeWeapon(NewWeapon, fight.CurrentNormalWeapon.level,
                                   fight.CurrentNormalWeapon.spentCurrency);
                fight.controller.AddFlag(NewWeapon);

                // FindIndex gives -1 when no event name contains "ChangeScythe".
                DA_GameRunManager.singleton?.SendGameRunEvent(new GenericGameRunEvent(0, SingletonSerializedScriptableObject<GenericGameRunEventList>.Instance.all.FindIndex(x => x.Contains("ChangeScythe"))));
            }

            // Cleared before EquipedNodeIndex moves, otherwise two levels would be marked current.
            nodes[EquipedNodeIndex].TransformationInfo.levelInfo[nodes[EquipedNodeIndex].TransformationLevel].isCurrentWeapon = false;

            EquipedNodeIndex = SelectedNodeIndex;

            SingletonScriptableObject<ForgeSettings>.Instance.AddRemoveTransformationUpgrades(nodes[EquipedNodeIndex].TransformationInfo, nodes[EquipedNodeIndex].TransformationLevel, true);
        }

        CurrentSelectedNode.TransformationInfo.levelInfo[CurrentSelectedNode.TransformationLevel].alreadyBuyed = true;
        CurrentSelectedNode.TransformationInfo.levelInfo[CurrentSelectedNode.TransformationLevel].isCurrentWeapon = true;
        
        animator.Play("Transform");
        if (forgeUI.onSwitchWeaponActions != null) forgeUI.onSwitchWeaponActions.Execute(this);

        // Input stays off until EndSwitchAnimation turns it back on.
        forgeUI.pauseMenu.DisableInput = true; 
        forgeUI.hasUpgradeOrTransform = true; 

        if (onTransformWeapon != null) onTransformWeapon.Execute(this);
    }

    /// <summary>
    /// Redraws the current-weapon panel from SelectedNodeIndex, which now equals the equipped
    /// index, then every node and the comparison.
    /// </summary>
    void EffectiveSwitchStat()
    {
        SelectCurrentWeapon();
        UpdateNodeVisual();

        UpdateStatsVisual();
    }


    void EndSwitchAnimation()
    {
        forgeUI.pauseMenu.DisableInput = false; 
    }


    public void ChangeSelection(ForgeWeaponNodeUI newSel)
    {
        // Reselecting the same node is ignored; DisplayTree nulls CurrentSelectedNode so its own
        // reselection gets through.
        if (CurrentSelectedNode == newSel)
            return;

        if(CurrentSelectedNode != null) 
            CurrentSelectedNode.UnSelectNode();

        CurrentSelectedNode = newSel;

        // If newSel is not in nodes, SelectedNodeIndex keeps its old value.
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i] == CurrentSelectedNode)
            {
                SelectedNodeIndex = i;
                break; 
            }
        }


        if(!disableNoSelectionAction)
            if (onNodeSelected != null) onNodeSelected.Execute(this);

        UpdateStatsVisual();

    }

    void UpdateStatsVisual()
    {
        // Picking the equipped node hides the comparison panel, arrow and validation.
        if (SelectedNodeIndex == EquipedNodeIndex)
        {
            selectedWeaponDisplay.gameObject.SetActive(false);
            EnableTransformValidationPanel(false);
            arrowHolder.SetActive(false);
        }
        else
        {
            EnableTransformValidationPanel(nodes[SelectedNodeIndex].CanTransform());
            arrowHolder.SetActive(true);
            selectedWeaponDisplay.gameObject.SetActive(true);

            var flag = nodes[SelectedNodeIndex].TransformationInfo.scytheFlag;
            // True when the selected node is another level of the equipped scythe.
            bool isCurrent = nodes[SelectedNodeIndex].TransformationInfo == nodes[EquipedNodeIndex].TransformationInfo;

            selectedWeaponDisplay.DisplayWeapon(fight, flag, SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(flag), fight.CurrentNormalWeapon.level, true, false, isCurrent, nodes[SelectedNodeIndex]);
        }
    }


    private void EnableTransformValidationPanel(bool enable)
    {
        goodSoulValidation.Disable = !enable; 
        // The panel is dimmed rather than hidden.
        validationPanel.alpha = enable ? 1f : .1f;
    }

    /// <summary>
    /// A level is blocked only if it is current; otherwise it is open if bought, if it is level 0,
    /// or if the level below is bought. Example: level 2 unbought with level 1 bought returns true,
    /// but with level 1 unbought returns false.
    /// </summary>
    public bool CanTransform(ForgeSettings.ScytheTransformInfo transformationInfo, int level)
    {
        //If it is the current weapon, we can't take it
        if (transformationInfo.levelInfo[level].isCurrentWeapon)
            return false; 

        //If already buyed, go
        if (transformationInfo.levelInfo[level].alreadyBuyed)
            return true;

        if (level == 0)
            return true;

        //We need to validate the upgrade needed for the transformation
        if (transformationInfo.levelInfo[level - 1].alreadyBuyed)
        {
            return true;
        }

        return false; 
    }

    void ComputeAndDisplayWeaponTree()
    {
        DisplayTree();
    }

    protected System.Random GetCurrentRandom(int localID)
    {
        // Seeded from the level seed plus localID, or localID alone without a LevelManager, so
        // equal inputs give the same sequence.
        return new System.Random((LevelManager.singleton ? LevelManager.singleton.GetCurrentLevelSeed() : 0) + localID);
    }

    public void DisplayTree()
    {
        int nodeIndex = 0;
        // Flattens the tree entry by entry, level by level: entries with 3 and 2 levels fill nodes
        // 0 to 4, and the second entry's level 1 lands on node 4. Nodes past the total are not
        // touched.
        for (int i = 0; i < SingletonScriptableObject<ForgeSettings>.Instance.ScytheTransformTree.Count; i++)
        {
            for (int j = 0; j < SingletonScriptableObject<ForgeSettings>.Instance.ScytheTransformTree[i].levelInfo.Count; j++)
            {
                nodes[nodeIndex].SetupNode(SingletonScriptableObject<ForgeSettings>.Instance.ScytheTransformTree[i], j, fight, this);
                nodes[nodeIndex].gameObject.SetActive(true);

                // If several levels are marked current, the last one visited sets both indices.
                if (SingletonScriptableObject<ForgeSettings>.Instance.ScytheTransformTree[i].levelInfo[j].isCurrentWeapon)
                {
                    SelectedNodeIndex = nodeIndex;
                    EquipedNodeIndex = nodeIndex;
                }
                nodeIndex++;
            }
        }


        disableNoSelectionAction = true;
        // Runs after one fixed unscaled delta time; clearing CurrentSelectedNode first lets the
        // next ChangeSelection through.
        MagicUtility.RunAfter(() =>
        {
            CurrentSelectedNode = null;
            SelectCurrentWeapon(); //Update stat display
            disableNoSelectionAction = false; 
        }, Time.fixedUnscaledDeltaTime);
        

    }

    public void SelectCurrentWeapon()
    {
        Flag flag = nodes[SelectedNodeIndex].TransformationInfo.scytheFlag;
        currentWeaponDisplay.DisplayWeapon(fight, flag, SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(flag), fight.CurrentNormalWeapon.level, false, false, true, nodes[SelectedNodeIndex]);

        // Clearing first makes the EventSystem treat the node as newly selected even if it was
        // already selected.
        EventSystem.current.SetSelectedGameObject(null); 
        EventSystem.current.SetSelectedGameObject(nodes[SelectedNodeIndex].gameObject);
    }

    public void UpdateNodeVisual()
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i].UpdateVisual(); 
        }
    }
}
