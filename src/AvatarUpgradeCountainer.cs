/*
 * Shop variant that, in play mode, fills its slots for the current upgrade level, shows the
 * available slots, then hides the listed visuals and shows the item slot.
 */
using UnityEngine;

public class AvatarUpgradeCountainer : DAInGameShop
{
	public GameObject itemSlot;
	public GameObject[] VisualToDesactivate;
	public ClassicHealthManager healthManager;

	private int currentUpgradeLevel = 0;

	protected override void InitShop()
	{
		// Outside play mode nothing is generated or toggled.
		if (!Application.isPlaying)
			return;
		
		GenerateAndAssignItemsToSlots(currentUpgradeLevel);
		DisplayPossiblesSlots();
		DeactivateVisualAndActivateItemSprite();
	}

	public override void GenerateAndAssignItemsToSlots(int currentUpgradeLevel)
	{
		base.GenerateAndAssignItemsToSlots(currentUpgradeLevel);
	}

	private void DeactivateVisualAndActivateItemSprite()
	{
		for (int i = 0; i < VisualToDesactivate.Length; i++)
		{
			// Null entries in the array are skipped.
			VisualToDesactivate[i]?.SetActive(false);
		}
		itemSlot.SetActive(true);
	}

}
