/*
 * Shows a panel that compares an offered weapon with the player's equipped normal weapon, or shows
 * the offered weapon alone when there is nothing to compare. DisplayWeaponComparisonFor picks the
 * current weapon, RefreshUI fills one or two WeaponInfoUI panels with a shared comparison holding
 * hex colour strings, and then the object is activated and the display trigger fired. Hide sets
 * isHiding and fires the hide trigger, and Update polls that flag to deactivate the object once
 * the hide animation ends.
 */
using Magic.Helpers;
using Magic.UI;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class WeaponComparisonUI : UIModule
{
	public WeaponInfoUI currentWeaponInfoUI;

	public GameObject newWeaponFeedback;

	public WeaponInfoUI newWeaponInfoUI;

	public GameObject newWeaponHolder;

	public Animator animator;

	public string displayTrigger = "Display";

	public string hideTrigger = "Hide";

	public Color basicColor = Color.white;

	public Color positiveColor = Color.green;

	public Color negativeColor = Color.red;

	[FoldoutGroup("ShopV2", 0)]
	public GameObject newWeaponDiscount;

	private bool isHiding;

	/// <summary>
	/// Null means there is nothing to compare against; it is set only for the NormalAttack category
	/// with a non-null fight.
	/// </summary>
	private PlayerMeleeFightComponent.WeaponInfo currentWeaponInfo;

	public void DisplayWeaponComparisonFor(Flag newWeaponFlag, int newWeaponLevel, int newWeaponSpentCur, PlayerMeleeFightComponent fight)
	{
		try
		{
			if (!newWeaponFlag)
			{
				MagicDebug.DebugLogError("DisplayWeaponComparisonFor on null newWeaponFlag");
				return;
			}
			isHiding = false;
			// Weapons of any other category are never compared and are shown alone.
			if (newWeaponFlag.GetCategory == "NormalAttack")
			{
				currentWeaponInfo = fight ? fight.CurrentNormalWeapon : null;
			}
			else
			{
				currentWeaponInfo = null;
			}
			RefreshUI(fight, newWeaponFlag, newWeaponLevel, newWeaponSpentCur);
			base.gameObject.SetActive(true);
			animator.SetTrigger(displayTrigger);
		}
		catch (System.Exception exception)
		{
			MagicDebug.DebugLogException(exception);
		}
	}

	public void Hide()
	{
		isHiding = true;
		animator.SetTrigger(hideTrigger);
	}

	public override void HideUI(bool instant = true)
	{
		base.HideUI(instant);
		// Instant hiding is left to the base class; a non-instant hide also plays the hide
		// animation.
		if (!instant)
		{
			Hide();
		}
	}

	public void OnDisable()
	{
		currentWeaponInfoUI.Hide();
		newWeaponInfoUI.Hide();
	}

	private void RefreshUI(PlayerMeleeFightComponent fight, Flag newWeaponFlag, int newWeaponLevel, int newWeaponSpentCur)
	{
		// ToHtmlStringRGB returns six hex digits without a hash, so white becomes "FFFFFF" and the
		// prefix makes "#FFFFFF".
		string basicColorString = "#" + ColorUtility.ToHtmlStringRGB(basicColor);
		WeaponInfoUI.WeaponInfoComparison comparison = new WeaponInfoUI.WeaponInfoComparison();
		comparison.neutralColor = basicColorString;
		comparison.positiveColor = "#" + ColorUtility.ToHtmlStringRGB(positiveColor);
		comparison.negativeColor = "#" + ColorUtility.ToHtmlStringRGB(negativeColor);
		DisplayUI(true);
		// With nothing to compare, the new weapon is drawn in the current-weapon panel and the
		// second panel and its feedback are hidden.
		if (currentWeaponInfo == null)
		{
			if (currentWeaponInfoUI.keywordsUI)
			{
				currentWeaponInfoUI.keywordsUI.ReinitPanels();
				currentWeaponInfoUI.keywordsUI.DisplayUI(true);
			}
			currentWeaponInfoUI.DisplayWith(fight, newWeaponFlag, newWeaponLevel, ref comparison, true, newWeaponSpentCur, true);
			newWeaponFeedback.SetActive(false);
			newWeaponInfoUI.Hide();
			newWeaponHolder.SetActive(false);
		}
		else
		{
			if (newWeaponInfoUI.keywordsUI)
			{
				newWeaponInfoUI.keywordsUI.ReinitPanels();
				newWeaponInfoUI.keywordsUI.DisplayUI(true);
				currentWeaponInfoUI.keywordsUI.HideUI(true);
			}
			// The current weapon is filled in before the new one, and both calls get the same
			// comparison by ref, so anything the first call writes into it is seen by the second.
			currentWeaponInfoUI.DisplayWith(fight, currentWeaponInfo.weaponFlag, currentWeaponInfo.level, ref comparison, false, 0f, false);
			newWeaponFeedback.SetActive(true);
			newWeaponHolder.SetActive(true);
			newWeaponInfoUI.DisplayWith(fight, newWeaponFlag, newWeaponLevel, ref comparison, true, newWeaponSpentCur, false);
		}
	}

	private void Update()
	{
		// The state is looked up by the hide trigger's string, so the animator state must carry
		// that name; a normalizedTime above 1 means it has played through once.
		if (isHiding && animator.GetCurrentAnimatorStateInfo(0).IsName(hideTrigger) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
		{
			base.gameObject.SetActive(false);
		}
	}

	public void UpdateDiscountDisplay(BuyableItem item)
	{
		if (newWeaponDiscount == null)
		{
			return;
		}
		DABuyableItem DAItem = item as DABuyableItem;
		// Items that are not DABuyableItem leave the discount object as it was.
		if (DAItem != null)
		{
			newWeaponDiscount.SetActive(DAItem.isDiscount);
		}
	}
}
