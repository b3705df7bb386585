/*
 * Shows one node of a curse tree as a button: SetItem binds the node and the tree UI and refreshes
 * visuals, UpdateVisual switches between revealed and unrevealed art by the node's unlock flag and
 * recolours parent links, and the SetHas methods show a node as available to unlock. Selection is
 * forwarded to the tree UI, while highlight and unlock animations go through two animators.
 */
using Magic.Helpers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CursesManager;

public class CurseItemUI : MonoBehaviour
{
    [System.Serializable]
    public class CurseArtInfo
    {
        public GameObject mainFolder;
        public GameObject enableVisual;
        public GameObject enableDangerVisual;

        public Image[] curseIcon;

        public GameObject unRevealed;
        public GameObject unRevealedBonus;
        public GameObject unRevealedDanger;
        public GameObject nullifyVisual;

        public Sprite unlockDangerColor;
    }

    [System.Serializable]
    public class CurseArtVariant
    {
        public GameObject[] folder;
        public Image[] curseImage;
        public Image selection;

        public Sprite[] variantColor;
        public Sprite dangerColor;
    }

    public CurseArtInfo normalCurseArt;
    public CurseArtInfo finalCurseArt;
    public Button button;
    public Animator itemAnimator;
    public Animator buttonAnimator;
    public Material enableMaterial;
    public Material unlockableMaterial;
    public Material unlockableDangerMaterial;

    /// <summary>
    /// Set by SetItem; every visual method reads its unlock flag, curse type, branch and
    /// descriptor.
    /// </summary>
    public CurseTreeNode AssociatedNode { get; protected set; }

    /// <summary>
    /// Links into this node; reset empty by each SetItem and recoloured whenever the node's state
    /// changes.
    /// </summary>
    public List<CurseLinkUI> ParentLinks { get; private set; }

    CursesTreeUI mainUI;
    CurseTreeNode.NodeType nodeType;
    Navigation oldNavigation;

    int currentVariant = 0;

    /// <summary>
    /// Call before any other method: the visual methods need AssociatedNode, and the SetHas methods
    /// need ParentLinks.
    /// </summary>
    public void SetItem(CurseTreeNode node, CursesTreeUI ui)
    {
        mainUI = ui;
        AssociatedNode = node;

        normalCurseArt.mainFolder.SetActive(true);

        nodeType = node.nodeType;

        // Runs before ParentLinks is created or cleared, so links are not touched here.
        UpdateVisual(false);

        if (ParentLinks == null)
        {
            ParentLinks = new List<CurseLinkUI>();
        }
        else
        {
            ParentLinks.Clear();
        }
    }

    /// <summary>
    /// Every visual method reads its art through here and gets normalCurseArt.
    /// </summary>
    CurseArtInfo GetCurseArt()
    {
        return normalCurseArt;
    }

    public void UpdateVisual(bool updateLink = true)
    {
        CurseArtInfo currentArt = GetCurseArt();
        if (AssociatedNode.isUnlock)
        {
            currentArt.unRevealed.SetActive(false);
            currentArt.enableVisual.SetActive(true);
            currentArt.nullifyVisual.SetActive(false);

            button.enabled = true;
            button.interactable = true;

            if (updateLink && ParentLinks != null)
            {
                for (int i = 0; i < ParentLinks.Count; i++)
                {
                    ParentLinks[i].ChangeVisualType(true);
                }
            }
        }
        else
        {
            currentArt.unRevealed.SetActive(true);
            // Unrevealed nodes show a danger or bonus placeholder by curse type.
            currentArt.unRevealedBonus.SetActive(AssociatedNode.curseType != CurseTreeNode.CurseType.Danger);
            currentArt.unRevealedDanger.SetActive(AssociatedNode.curseType == CurseTreeNode.CurseType.Danger);
            currentArt.enableVisual.SetActive(false);
            currentArt.nullifyVisual.SetActive(false);

            // Locked nodes cannot be clicked or navigated to.
            button.enabled = false;
            button.interactable = false;

            if (updateLink && ParentLinks != null)
            {
                for (int i = 0; i < ParentLinks.Count; i++)
                {
                    ParentLinks[i].ChangeVisualType(false);
                }
            }
        }

        // Icons load asynchronously, one coroutine per icon image, and take their branch tint;
        // nodes without a descriptor or icon reference keep their current icons.
        if (AssociatedNode.Descriptor != null && AssociatedNode.Descriptor.iconRef != null)
        {
            for (int i = 0; i < currentArt.curseIcon.Length; i++)
            {
                SingletonMagic<MagicLibCoroutineHandler>.singleton.StartCoroutine(CursesList.LoadCurseIcon(currentArt.curseIcon[i], AssociatedNode.Descriptor.iconRef));
                currentArt.curseIcon[i].color = SingletonMagic<CursesManager>.singleton.generationSettings.branchColor[AssociatedNode.branchIndex];
            }
        }

        // The danger overlay follows the curse type whether or not the node is unlocked.
        currentArt.enableDangerVisual.SetActive(AssociatedNode.curseType == CurseTreeNode.CurseType.Danger);
    }

    public void SetHasUnlockable()
    {
        CurseArtInfo currentArt = GetCurseArt();
        currentArt.enableVisual.SetActive(true);

        currentArt.unRevealed.SetActive(false);
        currentArt.enableDangerVisual.SetActive(AssociatedNode.curseType == CurseTreeNode.CurseType.Danger);
        button.enabled = true;
        button.interactable = true;

        for (int i = 0; i < currentArt.curseIcon.Length; i++)
        {
            // White instead of the branch tint that UpdateVisual applies.
            currentArt.curseIcon[i].color = Color.white;
        }

        // ParentLinks must exist, so SetItem has to run first.
        for (int i = 0; i < ParentLinks.Count; i++)
        {
            ParentLinks[i].ChangeVisualType(true);
        }
    }

    public void SetHasDangerUnlockable()
    {
        CurseArtInfo currentArt = GetCurseArt();
        currentArt.enableVisual.SetActive(true);

        currentArt.unRevealed.SetActive(false);
        button.enabled = true;
        button.interactable = true;

        for (int i = 0; i < ParentLinks.Count; i++)
        {
            ParentLinks[i].ChangeVisualType(true);
        }
    }

    /// <summary>
    /// Only sets the node flag once; visuals change through UpdateVisual or LaunchUnlockAnimation.
    /// </summary>
    public void Unlock()
    {
        if (AssociatedNode.isUnlock)
            return;

        AssociatedNode.isUnlock = true;

        CurseArtInfo currentArt = GetCurseArt();
    }

    /// <summary>
    /// Will launch the unlock animation
    /// </summary>
    public void LaunchUnlockAnimation()
    {
        if (itemAnimator)
        {
            itemAnimator.Play("Unlock");
        }
    }

    public void OnItemSelected()
    {
        // The tree UI receives both this item and its node.
        mainUI.ItemSelectionChange(this, AssociatedNode);
    }

    // Visual callback
    internal void HighlightItem()
    {
        buttonAnimator.SetTrigger("Selected");
    }

    internal void UnHighlightItem()
    {
        buttonAnimator.SetTrigger("Normal");
    }
}
