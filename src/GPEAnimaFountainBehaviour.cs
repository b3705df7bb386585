/*
 * Runs a pay-per-use fountain whose price is startingPrice plus priceIncrease times the player's
 * recorded uses. Pressing the input buys when the player's collectible count covers the price. A
 * purchase runs the immediate actions, schedules the delayed ones after data.timing seconds,
 * spends the price, records the use and shows the next price. Near and Far show and hide the info
 * panel as the player approaches and leaves.
 */
using Magic.Helpers;
using TMPro;
using UnityEngine;

public class GPEAnimaFountainBehaviour : MagicBehavior
{
	public GPEAnimaFountainData data;

	public InputListener inputListener;

	public TextMeshProUGUI priceText;

	public AnimaFountainInfoUI infoUI;

	public void OnEnable()
	{
		inputListener.toRunOnPress += ToRunOnPress;
		inputListener.toRunOnPlayerNear += Near;
		inputListener.toRunOnPlayerLeave += Far;
		// Example: startingPrice 10, priceIncrease 5 and 2 recorded uses give a price of 20.
		RefreshPrice(data.startingPrice + data.priceIncrease * DeathApPlayerData.Instance.GetTimesUsedAnimaFountain(0));
	}

	public void Near(UserControllableSimple user)
	{
		if (!infoUI.IsDisplay)
		{
			infoUI.DisplayUI(false);
			RefreshPrice();
		}
	}

	public void Far(UserControllableSimple user)
	{
		if (infoUI.IsDisplay)
		{
			infoUI.HideUI(false);
		}
	}

	public void OnDisable()
	{
		inputListener.toRunOnPress -= ToRunOnPress;
		inputListener.toRunOnPlayerNear -= Near;
		inputListener.toRunOnPlayerLeave -= Far;
	}

	public void ToRunOnPress(UserControllableSimple user)
	{
		int num = data.startingPrice + data.priceIncrease * DeathApPlayerData.Instance.GetTimesUsedAnimaFountain(0);
		// A count exactly equal to the price is enough to buy.
		if (num <= DeathApPlayerData.Instance.GetCollectibleCount(0, 0))
		{
			data.toDoOnBuy.Execute(this);
			MagicUtility.RunAfter(delegate
			{
				data.toDoOnBuyAfterTimer.Execute(this);
			}, data.timing);
			DeathApPlayerData.Instance.SpendCollectible(0, 0, num);
			DeathApPlayerData.Instance.IncreaseTimesUsedAnimaFountain(0, 1);
			// num + priceIncrease equals the price recomputed after the use count went up by one,
			// which avoids re-reading player data.
			RefreshPrice(num + data.priceIncrease);
			infoUI.Buy();
		}
		else
		{
			infoUI.CannotBuy();
			// The cannot-buy actions are called through Action one by one, while the buy lists go
			// through Execute.
			for (int i = 0; i < data.toDoOnCannotBuy.Length; i++)
			{
				data.toDoOnCannotBuy[i].Action(this);
			}
		}
	}

	public void RefreshPrice()
	{
		int num = data.startingPrice + data.priceIncrease * DeathApPlayerData.Instance.GetTimesUsedAnimaFountain(0);
		priceText.SetText(num.ToString(), true);
		infoUI.UpdatePrice(num, Color.white);
	}

	public void RefreshPrice(int price)
	{
		priceText.SetText(price.ToString(), true);
		infoUI.UpdatePrice(price, Color.white);
	}

	protected override void LinkAllDependencies()
	{
		if (inputListener == null)
		{
			inputListener = controller.transform.root.GetComponentInChildren<InputListener>();
		}
	}
}
