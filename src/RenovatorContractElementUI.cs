/*
 * Shows one contract in the renovator list and remembers the slot it belongs to. Every state
 * display refreshes the reward title, description and sprite from the contract data. The teased
 * and done states set the folders themselves instead of calling the base, and both hide the price.
 * Highlighting depends on Highlightable, which the owning slot sets when its foldout opens or
 * closes.
 */
using I2.Loc;
using MagicUI.Components;
using UnityEngine;

public class RenovatorContractElementUI : ContractElementUI, RenovatorUI.IUIInfo
{
	public GameObject priceFolder;
	public Localize subTitleRewardLoc;

    public GameObject highlightBackground;
    public GameObject selectedHolder;

    public RenovatorSlotElementUI AssociatedSlot { get; set; }
    public RenovatorContract AssociatedRenovatorContract { get; private set; }

    /// <summary>
    /// The price folder is shown by default here, and Highlightable is reset to true on every init.
    /// </summary>
    public void InitUI(RenovatorContract contract, RenovatorSlotElementUI slotUI)
    {
        priceFolder.SetActive(true);
        base.InitUI(contract);
        AssociatedSlot = slotUI;
        AssociatedRenovatorContract = contract;
        Highlightable = true;
    }

    protected override void DisplayLockedContract()
	{
		base.DisplayLockedContract();
		UpdateItemInfo();
	}

	protected override void DisplayTeasedContract()
	{
		lockAndTeaseFolder.SetActive(true);
		unlockedFolder.SetActive(true);
		buyedFolder.SetActive(false);
		priceFolder.SetActive(false);

        UpdateItemInfo();

        // The teased quest's title replaces the reward title only when the contract, its data and
        // its teased quest are all present.
        if (AssociatedContract != null && AssociatedContract.Data && AssociatedContract.Data.TeasedQuest)
            lockRewardTitleText?.SetText(LocalizationManager.GetTermTranslation(AssociatedContract.Data.TeasedQuest.QuestLocKey));
    }

	protected override void DisplayUnlockedContract()
	{
		base.DisplayUnlockedContract();
		UpdateItemInfo();
	}

	protected override void DisplayDoneContract()
	{
		unlockedFolder.SetActive(true);
		lockAndTeaseFolder.SetActive(false);
		buyedFolder.SetActive(true);
		priceFolder.SetActive(false);
		UpdateItemInfo();
        UpdateSelectedState();
    }

	public void UpdateItemInfo()
	{
		titleRewardLoc.SetTerm(AssociatedContract.Data.ContractReward.TitleTerm);
		subTitleRewardLoc.SetTerm(AssociatedContract.Data.DescriptionText);

		rewardImage.sprite = AssociatedContract.Data.ContractReward.Sprite;
	}
    /// <summary>
    /// Applies the base highlight and toggles the extra background to match.
    /// </summary>
    public void HighlightUI(bool highlight)
    {
        Highlight(highlight);
        highlightBackground.SetActive(highlight);
    }

    public bool CanBeHighlight()
    {
        return Highlightable;
    }

    public bool Highlightable { get; set; } = true;

    /// <summary>
    /// Casts the contract to RenovatorContract and shows the selected marker only while that
    /// contract reports IsSelected.
    /// </summary>
    public void UpdateSelectedState()
    {
        selectedHolder.SetActive((AssociatedContract as RenovatorContract).IsSelected);
    }
}
