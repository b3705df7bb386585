/*
 * A mana bar that plays an enlarge effect and actions when its maximum grows. The actions can be
 * suppressed for a set time.
 */
using Magic.Helpers;
using Magic.UI;
using UnityEngine;

public class DeathApprenticeManaBarUI : ProgressBarUI
{
	public CanvasGroup canvasGroup;

	public GameObject enlargeVFX;

	public GameAction[] enlargeAction;

	private bool enlargeActionTemporarilyDisabled;

	private DelayableManager.DelayableData disableTempDelayableData;

	private void OnDisable()
	{
		// Disabling clears the suppression and cancels the pending re-enable, so the callback
		// cannot fire later.
		enlargeActionTemporarilyDisabled = false;
		if (disableTempDelayableData != null)
		{
			MagicUtility.CancelRunAfter(disableTempDelayableData);
			disableTempDelayableData = null;
		}
	}

	/// <summary>
	/// Each call cancels the previous timer. Calling with 2 and then with 5 one second later
	/// re-enables the actions 5 seconds after the second call.
	/// </summary>
	public void DisableTemporarilyEnlargeAction(float time)
	{
		enlargeActionTemporarilyDisabled = true;
		if (disableTempDelayableData != null)
		{
			MagicUtility.CancelRunAfter(disableTempDelayableData);
			disableTempDelayableData = null;
		}
		disableTempDelayableData = MagicUtility.RunAfter(delegate
		{
			enlargeActionTemporarilyDisabled = false;
			disableTempDelayableData = null;
		}, time, false, "");
	}

	protected override void BeginIncreaseMaxBar()
	{
		if (!(PlayerSpawner.GetFirstPlayer() == null) && (!PlayerSpawner.GetFirstPlayer() || !((UserControllable)PlayerSpawner.GetFirstPlayer()).Statemachine.IsStateActive("Wait")))
		{
			// Suppression blocks only the actions. The effect still activates.
			enlargeVFX.SetActive(value: true);
			if (!enlargeActionTemporarilyDisabled)
			{
				for (int i = 0; i < enlargeAction.Length; i++)
				{
					enlargeAction[i].Action(this);
				}
			}
		}
	}
}
