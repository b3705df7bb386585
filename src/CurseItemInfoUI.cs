/*
 * Shows a tooltip window for a curse tree item: InitInfo fills the bonus slot, the danger slot and
 * a fixed number of additional danger slots from the item's node, then raises a flag. LateUpdate
 * uses that flag to place the window once, beside the item on the chosen side, keep it vertically
 * inside its parent and align the arrow that points at the item. Unlock and UpdateUnlockBar drive
 * the unlock panel and its progress bar, and Hide snaps the animator to its hidden state.
 */
using System;
using UnityEngine;
using static CursesManager;

public class CurseItemInfoUI : MonoBehaviour
{
    [Serializable]
    public class CurseDestriptorLink
    {
        public GameObject holder;
        public I2.Loc.Localize curseName;
        public I2.Loc.Localize curseDescription;

        //for debug text
        public TMPro.TextMeshProUGUI curseNameText;
        public TMPro.TextMeshProUGUI curseDescriptionText;
    }

    public RectTransform infoWindow;
    public RectTransform contentRect;
    public Animator curseInfoAnimator;
    public RectTransform curseInfoLeftArrow;
    public RectTransform curseInfoRightArrow;
    public RectTransform curseInfoUnlockPanel;
    public float curseInfoWindowRightOffset;
    public float curseInfoWindowLeftOffset;
    public float curseInfoWindowBorderOffset = 20;

    [Space]
    public CurseDestriptorLink bonusCurseInfo;

    [Space]
    public CurseDestriptorLink dangerCurseInfo;
    public CurseDestriptorLink[] additionalDangerCurseInfo;

    [Space]
    public UnityEngine.UI.Image curseInfoUnlockProgression;

    RectTransform parentRect;
    bool checkWindowPosition;
    bool displayOnRight;
    CurseItemUI associatedItem;

    public void InitInfo(CurseItemUI item, bool isUnlockable, bool displayRight)
    {
        associatedItem = item;
        displayOnRight = displayRight;
        // Setup Bonus
        if (item.AssociatedNode.Descriptor != null)
        {
            bonusCurseInfo.curseName.Term = item.AssociatedNode.Descriptor.inGameName;
            bonusCurseInfo.curseDescriptionText.SetText(item.AssociatedNode.Descriptor.GetTextDescription());
        }
        else
        {
            bonusCurseInfo.curseNameText.SetText("NO BONUS FOUND");
            bonusCurseInfo.curseDescriptionText.SetText("NO BONUS FOUND");
        }

        // Setup Danger
        if (item.AssociatedNode.dangerDescriptor != null)
        {
            dangerCurseInfo.holder.SetActive(true);
            dangerCurseInfo.curseName.Term = item.AssociatedNode.DangerDescriptor.inGameName;
            dangerCurseInfo.curseDescriptionText.SetText(item.AssociatedNode.DangerDescriptor.GetTextDescription());
        }
        else
        {
            dangerCurseInfo.holder.SetActive(false);
        }

        // Setup Additional Danger
        for (int i = 0; i < additionalDangerCurseInfo.Length; i++)
        {
            // Slot i is hidden when the node has fewer extra dangers or that entry has no
            // descriptor; entries beyond the slot count are not shown.
            if (i >= item.AssociatedNode.additionalDanger.Count || item.AssociatedNode.additionalDanger[i].DangerDescriptor == null)
            {
                additionalDangerCurseInfo[i].holder.SetActive(false);
                continue;
            }

            additionalDangerCurseInfo[i].holder.SetActive(true);
            additionalDangerCurseInfo[i].curseName.Term = item.AssociatedNode.additionalDanger[i].DangerDescriptor.inGameName;
            additionalDangerCurseInfo[i].curseDescriptionText.SetText(item.AssociatedNode.additionalDanger[i].DangerDescriptor.GetTextDescription());
        }

        // Positioning waits for LateUpdate so the window is placed after this frame's layout work.
        checkWindowPosition = true;
        // Rebuilds now so contentRect height reflects the new text.
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(contentRect);

        // The unlock panel appears only for unlockable Bonus nodes.
        curseInfoUnlockPanel.gameObject.SetActive(isUnlockable 
                                                  && item.AssociatedNode.curseType == CurseTreeNode.CurseType.Bonus);

        curseInfoAnimator.SetTrigger("Display");
    }

    public void Unlock()
    {
        curseInfoUnlockPanel.gameObject.SetActive(false);
    }

    public void UpdateUnlockBar(float amount)
    {
        curseInfoUnlockProgression.fillAmount = amount;
    }

    internal void Hide()
    {
        curseInfoAnimator.Play("IdleHide");
    }

    public void LateUpdate()
    {
        if (checkWindowPosition)
        {
            checkWindowPosition = false;
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(contentRect);
            if (displayOnRight)
            {
                // The side offset is scaled by lossyScale.x to turn a local distance into a world
                // distance.
                infoWindow.position = associatedItem.transform.position + new Vector3(curseInfoWindowRightOffset * infoWindow.lossyScale.x, 0, 0);
            }
            else
            {
                infoWindow.position = associatedItem.transform.position + new Vector3(curseInfoWindowLeftOffset * infoWindow.lossyScale.x, 0, 0);
            }

            // Half the content height, taking anchoredPosition.y as the window's vertical centre.
            float size = contentRect.rect.height / 2;

            if(parentRect == null)
            {
                parentRect = infoWindow.parent.GetComponent<RectTransform>();
            }

            // Testing minimun pos
            if(infoWindow.anchoredPosition.y - size < parentRect.rect.yMin)
            {
                infoWindow.anchoredPosition = new Vector2(infoWindow.anchoredPosition.x, parentRect.rect.yMin + (size + curseInfoWindowBorderOffset));
            }

            // Testing maximum pos
            if (infoWindow.anchoredPosition.y + size > parentRect.rect.yMax)
            {
                infoWindow.anchoredPosition = new Vector2(infoWindow.anchoredPosition.x, parentRect.rect.yMax - (size + curseInfoWindowBorderOffset));
            }

            // Setting world position above can move local z; it is forced back to 0.
            infoWindow.localPosition = new Vector3(infoWindow.localPosition.x, infoWindow.localPosition.y, 0);

            // The arrow on the side facing the item follows the item's y; only that arrow stays
            // visible.
            if (displayOnRight)
            {
                curseInfoLeftArrow.position = new Vector3(curseInfoLeftArrow.position.x, associatedItem.transform.position.y, 0);
                curseInfoLeftArrow.localPosition = new Vector3(curseInfoLeftArrow.localPosition.x, curseInfoLeftArrow.localPosition.y, 0);
            }
            else
            {
                curseInfoRightArrow.position = new Vector3(curseInfoRightArrow.position.x, associatedItem.transform.position.y, 0);
                curseInfoRightArrow.localPosition = new Vector3(curseInfoRightArrow.localPosition.x, curseInfoRightArrow.localPosition.y, 0);
            }

            curseInfoLeftArrow.gameObject.SetActive(displayOnRight);
            curseInfoRightArrow.gameObject.SetActive(!displayOnRight);
        }
    }
}
