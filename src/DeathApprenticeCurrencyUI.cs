/*
 * Shows animated currency counters and an optional run timer. Each CurrencyUI entry pairs a
 * collectible id with its UI objects. UpdateCurrencyUI stores the new target in
 * CurrentCurrencyCount and starts a coroutine that steps the shown TempCurrencyCount toward that
 * target, with IsChanging marking a count in progress. Entries flagged onlyDisplayWhenChange fade
 * in through DisplayTemporary and fade out in FixedUpdateDisplay after displayDuration.
 * FixedUpdate does nothing while there is no player; otherwise it ticks those hide timers and
 * shows or hides the timer, writing the run time into reused char buffers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.UI;
using TMPro;
using UnityEngine;

public class DeathApprenticeCurrencyUI : UIModule
{
	[Serializable]
	public class MultiplierParam
	{
		public Vector2 MinMax;

		public int multiplierSpeed;
	}

	[Serializable]
	public class CurrencyUI
	{
		[Collectible]
		public int currency;

		public GameObject[] uiParts;

		public TextMeshProUGUI currencyText;

		public Animator[] currencyAnim;

		public bool onlyDisplayWhenChange;

		public float displayDuration = 2f;

		public CanvasGroup[] fadeGroup;

		/// <summary>
		/// Created lazily with one slot per fade group. It holds the running fade so that a later
		/// fade can stop it first.
		/// </summary>
		private Coroutine[] fadeCoroutine;

		/// <summary>
		/// Reads only the first UI part, so uiParts needs at least one element.
		/// </summary>
		public bool IsActive => uiParts[0].gameObject.activeInHierarchy;

		public bool ForceDisplay { get; set; }

		public bool IsChanging { get; set; }

		public int CurrentCurrencyCount { get; set; }

		/// <summary>
		/// The value currently shown while the counter animates toward CurrentCurrencyCount.
		/// </summary>
		public int TempCurrencyCount { get; set; }

		public Coroutine UpdateCounterCoroutine { get; set; }

		public float BeforeHideCounter { get; private set; }

		public void SetActive(bool active)
		{
			for (int i = 0; i < uiParts.Length; i++)
			{
				uiParts[i].gameObject.SetActive(active);
			}
		}

		public void DisplayTemporary()
		{
			// An entry shown permanently by ShowCurrencyCount is never put on a timed display.
			if (ForceDisplay)
			{
				return;
			}
			if (fadeCoroutine == null || fadeCoroutine.Length == 0)
			{
				fadeCoroutine = new Coroutine[fadeGroup.Length];
			}
			BeforeHideCounter = displayDuration;
			for (int i = 0; i < uiParts.Length; i++)
			{
				// Parts that are about to be activated from hidden start at alpha 0, so they fade
				// in from invisible. Parts already visible keep their alpha.
				if (!uiParts[i].activeSelf && fadeGroup[i] != null)
				{
					fadeGroup[i].alpha = 0f;
				}
			}
			SetActive(active: true);
			if (fadeGroup == null)
			{
				return;
			}
			for (int j = 0; j < fadeGroup.Length; j++)
			{
				if (!(fadeGroup[j] == null))
				{
					if (fadeCoroutine[j] != null)
					{
						SingletonMagic<MagicLibCoroutineHandler>.singleton.StopCoroutine(fadeCoroutine[j]);
					}
					// Fades each group to alpha 1 over 0.2 seconds, replacing any fade already
					// running on it.
					fadeCoroutine[j] = MagicAnimation.CrossFadeAlphaCanvasGroup(null, fadeGroup[j], 1f, 0.2f, true, null, null);
				}
			}
		}

		public void FixedUpdateDisplay()
		{
			// Counts down only for visible, change-only entries that still have time left.
			if (!IsActive || !onlyDisplayWhenChange || !(BeforeHideCounter > 0f))
			{
				return;
			}
			BeforeHideCounter -= Time.fixedDeltaTime;
			if (BeforeHideCounter <= 0f)
			{
				BeforeHideCounter = 0f;
				for (int i = 0; i < fadeGroup.Length; i++)
				{
					if (fadeGroup[i] != null)
					{
						if (fadeCoroutine[i] != null)
						{
							SingletonMagic<MagicLibCoroutineHandler>.singleton.StopCoroutine(fadeCoroutine[i]);
						}
						// Once the display time runs out, fades each group to alpha 0 over 0.2
						// seconds, replacing any fade in progress.
						fadeCoroutine[i] = MagicAnimation.CrossFadeAlphaCanvasGroup(null, fadeGroup[i], 0f, 0.2f, true, uiParts[i], null);
					}
				}
			}
		}
	}

	public List<CurrencyUI> currencies = new List<CurrencyUI>();

	/// <summary>
	/// Seconds the counter coroutine waits between steps.
	/// </summary>
	public float increaseTickRate;

	/// <summary>
	/// Maps the remaining difference to a step size. The step never drops below minimumStep.
	/// </summary>
	public AnimationCurve stepSpeed;

	public int minimumStep = 1;

	public GameObject[] timerHolder;

	public TextMeshProUGUI timerText;

	public TextMeshProUGUI milliTimerText;

	/// <summary>
	/// Buffers reused on every timer update: hour digit, colon, two minute digits, colon and two
	/// second digits. The other buffer holds two fractional digits.
	/// </summary>
	private char[] timerChar = new char[8];

	private char[] millSecTimerChar = new char[2];

	private const string DECREASE_ANIM = "Decrease";

	private const string INCREASE_ANIM = "Increase";

	private bool timerDisplayed;

	/// <summary>
	/// Handles only the first entry whose id matches. Hiding during a count without forceHide
	/// delays the deactivation until IsChanging clears, and skips it if the entry was shown again
	/// in the meantime.
	/// </summary>
	public void ShowCurrencyCount(int currency, bool show, bool forceHide = false)
	{
		foreach (CurrencyUI currency2 in currencies)
		{
			if (currency2.currency != currency)
			{
				continue;
			}
			currency2.ForceDisplay = show;
			if (currency2.IsActive != show)
			{
				if (!show && currency2.IsChanging && !forceHide)
				{
					MagicUtility.RunWhenTrue(delegate
					{
						if (!currency2.ForceDisplay)
						{
							currency2.SetActive(active: false);
						}
					}, () => !currency2.IsChanging);
				}
				else
				{
					currency2.SetActive(show);
					for (int i = 0; i < currency2.fadeGroup.Length; i++)
					{
						if (currency2.fadeGroup[i] != null)
						{
							currency2.fadeGroup[i].alpha = 1f;
						}
					}
				}
				if (show)
				{
					// Showing an entry snaps its text straight to the current PlayerData count,
					// with no animation.
					ForceInstantUpdate(currency2);
				}
				// A forced hide stops the counter coroutine and writes the final value, so nothing
				// is left mid-count.
				if (!show && forceHide)
				{
					if (currency2.UpdateCounterCoroutine != null)
					{
						StopCoroutine(currency2.UpdateCounterCoroutine);
					}
					currency2.currencyText.SetText(currency2.CurrentCurrencyCount.ToString());
					currency2.IsChanging = false;
					currency2.UpdateCounterCoroutine = null;
				}
			}
			break;
		}
	}

	public void UpdateSpecificCurrencyValue(int currency)
	{
		foreach (CurrencyUI currency2 in currencies)
		{
			if (currency2.currency == currency && currency2.IsActive)
			{
				UpdateCurrencyUI(currency2, PlayerData.instance.GetCollectibleCount(0, currency));
				break;
			}
		}
	}

	public void UpdateCurrencyValue(bool init = false)
	{
		foreach (CurrencyUI currency in currencies)
		{
			// With init every entry updates. Otherwise only visible or change-only entries update,
			// and hidden entries keep their old target.
			if (init || currency.IsActive || currency.onlyDisplayWhenChange)
			{
				UpdateCurrencyUI(currency, PlayerData.instance.GetCollectibleCount(0, currency.currency), init);
			}
		}
	}

	public void UpdateCurrencyUI(CurrencyUI currencyUI, int newCurrencyValue, bool init = false)
	{
		if (init)
		{
			// On init the text is set directly and nothing animates. CurrentCurrencyCount is still
			// updated at the end of the method.
			currencyUI.IsChanging = false;
			currencyUI.currencyText.SetText(newCurrencyValue.ToString());
		}
		else if (!currencyUI.IsChanging)
		{
			// The direction comes from comparing against the previous target. For example, 100 to
			// 140 gives +1 and plays "Increase", and an equal value returns with no animation.
			currencyUI.TempCurrencyCount = currencyUI.CurrentCurrencyCount;
			int num = 0;
			if (newCurrencyValue < currencyUI.CurrentCurrencyCount)
			{
				num = -1;
				for (int i = 0; i < currencyUI.currencyAnim.Length; i++)
				{
					currencyUI.currencyAnim[i].Play("Decrease");
				}
			}
			else if (newCurrencyValue > currencyUI.TempCurrencyCount)
			{
				num = 1;
				for (int j = 0; j < currencyUI.currencyAnim.Length; j++)
				{
					currencyUI.currencyAnim[j].Play("Increase");
				}
			}
			if (num == 0)
			{
				return;
			}
			if (currencyUI.onlyDisplayWhenChange)
			{
				currencyUI.DisplayTemporary();
			}
			// The target is set before the coroutine starts, so its first tick sees the
			// difference.
			currencyUI.CurrentCurrencyCount = newCurrencyValue;
			if (currencyUI.UpdateCounterCoroutine != null)
			{
				StopCoroutine(currencyUI.UpdateCounterCoroutine);
			}
			currencyUI.UpdateCounterCoroutine = StartCoroutine(IncreaseDisplayByStep(currencyUI, num));
		}
		// While a count is running, only the target changes. The coroutine reads it on every tick:
		// if the target moves further in the same direction it keeps stepping, and if it reverses,
		// the clamp below snaps the shown value to the new target.
		currencyUI.CurrentCurrencyCount = newCurrencyValue;
	}

	public void ForceInstantUpdate()
	{
		foreach (CurrencyUI currency in currencies)
		{
			ForceInstantUpdate(currency);
		}
	}

	private void ForceInstantUpdate(CurrencyUI currency)
	{
		if (currency.IsActive)
		{
			int collectibleCount = PlayerData.instance.GetCollectibleCount(0, currency.currency);
			currency.IsChanging = false;
			currency.CurrentCurrencyCount = collectibleCount;
			currency.TempCurrencyCount = collectibleCount;
			currency.currencyText.SetText(collectibleCount.ToString());
			if (currency.UpdateCounterCoroutine != null)
			{
				StopCoroutine(currency.UpdateCounterCoroutine);
				currency.UpdateCounterCoroutine = null;
			}
		}
	}

	/// <summary>
	/// Trace: shown 130, target 140, and a curve value of 15 give 145, which is clamped to 140 and
	/// shown. The next tick makes no change, so after one more wait the loop exits, writes the
	/// final text and clears IsChanging.
	/// </summary>
	private IEnumerator IncreaseDisplayByStep(CurrencyUI currencyUI, int direction)
	{
		bool hadChanged = true;
		while (hadChanged)
		{
			currencyUI.IsChanging = true;
			hadChanged = false;
			if ((direction == 1 && currencyUI.TempCurrencyCount < currencyUI.CurrentCurrencyCount) || (direction == -1 && currencyUI.TempCurrencyCount > currencyUI.CurrentCurrencyCount))
			{
				float b = stepSpeed.Evaluate(Mathf.Abs(currencyUI.CurrentCurrencyCount - currencyUI.TempCurrencyCount));
				b = Mathf.Max(b, (float)minimumStep);
				// The int cast truncates the curve value, so a step of 2.7 adds 2.
				currencyUI.TempCurrencyCount += direction * (int)b;
				hadChanged = true;
			}
			if (direction == 1 && currencyUI.TempCurrencyCount > currencyUI.CurrentCurrencyCount)
			{
				currencyUI.TempCurrencyCount = currencyUI.CurrentCurrencyCount;
			}
			if (direction == -1 && currencyUI.TempCurrencyCount < currencyUI.CurrentCurrencyCount)
			{
				currencyUI.TempCurrencyCount = currencyUI.CurrentCurrencyCount;
			}
			currencyUI.currencyText.SetText(currencyUI.TempCurrencyCount.ToString());
			yield return new WaitForSeconds(increaseTickRate);
		}
		currencyUI.currencyText.SetText(currencyUI.CurrentCurrencyCount.ToString());
		currencyUI.IsChanging = false;
		currencyUI.UpdateCounterCoroutine = null;
	}

	/// <summary>
	/// Snaps every counter text to its target and clears IsChanging.
	/// </summary>
	public void UpdateDisplayOnLevelTransition()
	{
		foreach (CurrencyUI currency in currencies)
		{
			currency.IsChanging = false;
			currency.currencyText.SetText(currency.CurrentCurrencyCount.ToString());
		}
	}

	public Vector3 GetUIWorkdPosition()
	{
		// A null camera treats the transform position as screen space. The result is normalised to
		// the viewport and projected at a depth of minus the camera's z, which reaches world z = 0
		// when the camera faces along +z.
		Vector2 vector = RectTransformUtility.WorldToScreenPoint(null, base.transform.position);
		Vector3 pos = new Vector3(vector.x / (float)Screen.width, vector.y / (float)Screen.height, 0f - MainCamera.Cam.CameraCompPlayground.transform.position.z);
		return MainCamera.Cam.CameraCompPlayground.ViewportToWorldPoint(pos);
	}

	public void FixedUpdate()
	{
		if (PlayerSpawner.GetFirstPlayer() == null)
		{
			return;
		}
		foreach (CurrencyUI currency in currencies)
		{
			currency.FixedUpdateDisplay();
		}
		if (NeedToDisplayTimer())
		{
			// timerDisplayed avoids reactivating the holders on every tick while the timer stays
			// visible.
			if (!timerDisplayed)
			{
				for (int i = 0; i < timerHolder.Length; i++)
				{
					timerHolder[i].SetActive(value: true);
				}
				timerDisplayed = true;
			}
			UpdateTimerText();
			return;
		}
		for (int j = 0; j < timerHolder.Length; j++)
		{
			timerHolder[j].SetActive(value: false);
		}
		timerDisplayed = false;
	}

	public bool NeedToDisplayTimer()
	{
		// The timer shows when the run manager forces it or the saved option enables it, but never
		// in the lobby.
		return (DA_GameRunManager.singleton.ForceDisplayRunTimer || ((SingletonNoEdit<SaveManager>.singleton.AllSavedData as DA_AllSavedData).InGameOptions != null && (SingletonNoEdit<SaveManager>.singleton.AllSavedData as DA_AllSavedData).InGameOptions.displayTimer)) && !DALevelManager.Instance.IsInLobby();
	}

	/// <summary>
	/// Example: 3725.5 seconds gives 1 hour, so "1:". That leaves 125.5, which gives 2 minutes,
	/// "02:". That leaves 5.5, which gives "05", and the fraction gives 500 ms, shown as "50".
	/// Digits are '0' plus the value. Only the ones digit of the hours is kept, so 12 hours shows
	/// as 2.
	/// </summary>
	public void UpdateTimerText()
	{
		float currentRunTimer = DA_GameRunManager.singleton.CurrentRunTimer;
		int hours = (int)(currentRunTimer / 3600f);
		if (hours > 0)
		{
			timerChar[0] = (char)(48 + hours % 10);
			timerChar[1] = ':';
		}
		else
		{
			timerChar[0] = ' ';
			timerChar[1] = ' ';
		}
		float secondsPastHour = currentRunTimer - (float)hours * 3600f;
		int minutes = (int)(secondsPastHour / 60f);
		timerChar[2] = (char)(48 + minutes / 10);
		timerChar[3] = (char)(48 + minutes % 10);
		timerChar[4] = ':';
		float secondsPastMinute = secondsPastHour - (float)minutes * 60f;
		int seconds = (int)secondsPastMinute;
		timerChar[5] = (char)(48 + seconds / 10);
		timerChar[6] = (char)(48 + seconds % 10);
		// Only hundredths are shown: 500 ms becomes '5' and '0'.
		int milliseconds = (int)((secondsPastMinute % 1f) * 1000f);
		millSecTimerChar[0] = (char)(48 + milliseconds / 100);
		millSecTimerChar[1] = (char)(48 + milliseconds % 100 / 10);
		timerText.SetCharArray(timerChar);
		milliTimerText.SetCharArray(millSecTimerChar);
	}
}
