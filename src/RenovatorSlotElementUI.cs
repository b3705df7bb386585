/*
 * Shows one renovator slot as a collapsible header above its contract elements. InitUI sets the
 * name, empties the element list and opens the foldout, so elements have to be added after InitUI.
 * ChangeFoldoutState shows or hides every listed element and sets whether it can be highlighted.
 * UpdateCountDisplay writes the bought count over the unlocked count.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RenovatorSlotElementUI : MonoBehaviour, RenovatorUI.IUIInfo
{
    public Localize slotName;
    public TextMeshProUGUI slotContractCount;

    public GameObject selected;

    // Can assume that we will only have an open or a close state
    public GameObject openSlot;
    public GameObject closeSlot;

    public List<RenovatorContractElementUI> AssociatedContracts { get; set; } = new List<RenovatorContractElementUI>();
    public RenovatorSlotData AssociatedSlotData { get; private set; }

    public bool FoldoutOpen { get; private set; } = true;

    /// <summary>
    /// Only swaps the two visuals; unlike ChangeFoldoutState, it leaves FoldoutOpen and the
    /// contract elements untouched.
    /// </summary>
    public void SetOpen(bool open)
    {
        openSlot.SetActive(open);
        closeSlot.SetActive(!open);
    }

    public void InitUI(RenovatorSlotData slot)
    {
        slotName.SetTerm(slot.slotNameTerm);

        AssociatedContracts.Clear();
        // The list was just cleared, so opening the foldout here changes only the visuals and
        // FoldoutOpen.
        ChangeFoldoutState(true);

        AssociatedSlotData = slot;
    }

    public void HighlightUI(bool highlight)
    {
        selected.SetActive(highlight);
    }

    public void ChangeFoldoutState(bool newState)
    {
        FoldoutOpen = newState;
        openSlot.SetActive(FoldoutOpen);
        closeSlot.SetActive(!FoldoutOpen);
        foreach (RenovatorContractElementUI elementUI in AssociatedContracts)
        {
            elementUI.Highlightable = FoldoutOpen;
            elementUI.gameObject.SetActive(FoldoutOpen);
        }
    }

    /// <summary>
    /// The unlocked count walks the slot data's contracts and counts every state except LOCKED,
    /// while the bought count walks the UI elements. Both are zero-padded by D2, so 3 bought of 12
    /// unlocked prints "03/12".
    /// </summary>
    public void UpdateCountDisplay()
    {
        int unlockedCount = 0;
        foreach (RenovatorSlotData.ContractInfo contractInfo in AssociatedSlotData.contracts)
        { 
            if (contractInfo.AssociatedContract.ContractState != RenovatorContract.EContractState.LOCKED)
                unlockedCount++;
        }

        int buyCount = 0;
        foreach (RenovatorContractElementUI elementUI in AssociatedContracts)
        {
            if (elementUI.AssociatedContract.IsBuyed)
                buyCount++;
        }

        slotContractCount.SetText(buyCount.ToString("D2") + "/" + unlockedCount.ToString("D2"));
    }

    public bool CanBeHighlight()
    {
        return true;
    }

    /// <summary>
    /// Re-syncs the selected marker on every contract element in this slot.
    /// </summary>
    internal void UpdateAssociatedContractsUI()
    {
        for (int i = 0; i < AssociatedContracts.Count; i++)
            AssociatedContracts[i].UpdateSelectedState();
    }
}
