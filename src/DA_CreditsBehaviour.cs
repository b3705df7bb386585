/*
 * Runs a timed credits scroll. The credits move through the PRESTART, SCROLL, POSTSCROLL and STOP
 * states. DisplayUI resets the position and the timers, and Update drives UpdateScroll each frame
 * while the UI is displayed. HideUI ends the sequence. SetUpMenuCredit and SetUpEndCredits set the
 * credit type and the skip flags, which decide how cancel input closes the screen and what runs
 * when the scroll finishes. Holding validate multiplies the scroll speed, and any button press
 * shows inputModule for a short while. Every timer uses unscaled delta time, so the credits keep
 * running when the time scale is zero.
 */
using Magic.UI;
using Rewired;
using UnityEngine;

public class DA_CreditsBehaviour : UIModule
{
	public enum CreditType
	{
		FromMenu,
		EndCredit
	}

	public enum CreditsState
	{
		PRESTART,
		SCROLL,
		POSTSCROLL,
		STOP
	}

	public float durationBeforeBegin;

	public float durationAfterEnd;

	public float endOffset;

	public float scrollDuration = 20f;

	public float lerpSpeed = 1f;

	public RectTransform menuRect;

	public RectTransform contentToScroll;

	public GameAction[] onBeginActions;

	public GameAction[] onEndActions;

	public UIModule inputModule;

	public GameObject skipInput;

	public GameObject cancelInput;

	public GameObject specialVisual;

	public GameObject titleTextPrefab;

	public GameObject normalTextPrefab;

	public GameObject spacePrefab;

	[TextArea]
	[System.NonSerialized]
	public string titlesText;

	[TextArea]
	[System.NonSerialized]
	public string normalsText;

	[System.NonSerialized]
	public bool invertTitle;

	[System.NonSerialized]
	public Transform generateFolder;

	public bool isSpecialEnd;

	public NathalieVideoLauncher nathalieVideoLauncher;

	private CreditsState state;

	private float timer;

	private float initialSpeed;

	private float distanceToScroll;

	private float currentPosTarget;

	public float speedUpValue = 2f;

	private float speedModificator = 1f;

	private bool canSkip;

	private bool inputTextDisplay;

	private float inputTimer;

	public CreditType CurrentCreditType { get; private set; }

	public SplashScreen SplashScreenRef { get; private set; }

	/// <summary>
	/// Effective scroll speed in content units per second. It is initialSpeed, which is computed
	/// once when scrolling starts, scaled by the current hold-to-speed-up factor.
	/// </summary>
	public float Speed => initialSpeed * speedModificator;

	public override void DisplayUI(bool instant = true)
	{
		base.DisplayUI(instant);
		// In PRESTART, UpdateScroll counts this timer down before it computes the scroll distance
		// and starts moving.
		timer = durationBeforeBegin;
		currentPosTarget = 0f;
		state = CreditsState.PRESTART;
		contentToScroll.anchoredPosition = Vector2.zero;
		if (onBeginActions != null)
		{
			GameActionExtensions.Execute(onBeginActions, null, null);
		}
	}

	public override void HideUI(bool instant = true)
	{
		base.HideUI(instant);
		// With STOP, the switch in UpdateScroll matches no case and Update skips the cancel
		// checks, so neither path can call HideUI again.
		state = CreditsState.STOP;
		// The bool cast uses Unity's object check, so a destroyed splash screen counts as absent.
		if (CurrentCreditType == CreditType.FromMenu && (bool)SplashScreenRef)
		{
			SplashScreenRef.BackFromSubMenu(2);
		}
		if (onEndActions != null)
		{
			GameActionExtensions.Execute(onEndActions, null, null);
		}
	}

	public void Update()
	{
		if (!base.IsDisplay)
		{
			return;
		}
		UpdateScroll();
		// Speed is read every SCROLL frame. With speedUpValue 2, holding validate doubles the
		// speed and halves the remaining scroll time.
		if (ReInput.players.Players[0].GetButton(RewiredActions.UIValidate))
		{
			speedModificator = speedUpValue;
		}
		else
		{
			speedModificator = 1f;
		}
		// GetAnyButton stays true while a button is held, so holding any button keeps resetting
		// the 2 second timer and keeps inputModule visible.
		if (ReInput.players.GetPlayer(0).GetAnyButton())
		{
			if (inputModule != null)
			{
				inputModule.DisplayUI(instant: false);
			}
			inputTextDisplay = true;
			inputTimer = 2f;
		}
		if (inputTextDisplay && inputTimer > 0f)
		{
			inputTimer -= Time.unscaledDeltaTime;
			if (inputTimer <= 0f)
			{
				inputTextDisplay = false;
				if (inputModule != null)
				{
					inputModule.HideUI(instant: false);
				}
			}
		}
		if (state == CreditsState.STOP)
		{
			return;
		}
		// End credits skip only on a long press of cancel, and only when a launcher exists; the
		// launcher is then forced to its death branch. Menu credits close on a single press. Both
		// cases need canSkip, which SetUpMenuCredit always sets to true.
		if (canSkip && CurrentCreditType == CreditType.EndCredit && ReInput.players.Players[0].GetButtonLongPressDown(RewiredActions.UICancel) && nathalieVideoLauncher != null)
		{
			nathalieVideoLauncher.ForceDeath();
			HideUI(instant: false);
		}
		else if (canSkip && CurrentCreditType == CreditType.FromMenu && ReInput.players.Players[0].GetButtonDown(RewiredActions.UICancel))
		{
			HideUI(instant: false);
		}
	}

	public void SetUpMenuCredit(SplashScreen splashScreen)
	{
		CurrentCreditType = CreditType.FromMenu;
		SplashScreenRef = splashScreen;
		specialVisual.SetActive(false);
		cancelInput.SetActive(true);
		skipInput.SetActive(true);
		canSkip = true;
	}

	/// <summary>
	/// The canSkip argument also shows or hides the cancel prompt, while the skip prompt is always
	/// shown.
	/// </summary>
	public void SetUpEndCredits(bool special, NathalieVideoLauncher launcher, bool canSkip)
	{
		CurrentCreditType = CreditType.EndCredit;
		isSpecialEnd = special;
		nathalieVideoLauncher = launcher;
		specialVisual.SetActive(special);
		this.canSkip = canSkip;
		cancelInput.SetActive(canSkip);
		skipInput.SetActive(true);
	}

	private void UpdateScroll()
	{
		switch (state)
		{
		case CreditsState.PRESTART:
			if (timer > 0f)
			{
				timer -= Time.unscaledDeltaTime;
			}
			else
			{
				state = CreditsState.SCROLL;
				// Example: content height 3000, menu height 1080 and endOffset 100 give 3000 - 540
				// - 100 = 2360. With scrollDuration 20, initialSpeed is then 118 units per second.
				distanceToScroll = contentToScroll.sizeDelta.y - menuRect.sizeDelta.y / 2f - endOffset;
				initialSpeed = distanceToScroll / scrollDuration;
			}
			break;
		case CreditsState.SCROLL:
			// The target is clamped to distanceToScroll. The switch to POSTSCROLL starts the
			// durationAfterEnd countdown.
			currentPosTarget += Speed * Time.unscaledDeltaTime;
			if (currentPosTarget > distanceToScroll)
			{
				currentPosTarget = distanceToScroll;
				state = CreditsState.POSTSCROLL;
				timer = durationAfterEnd;
			}
			break;
		case CreditsState.POSTSCROLL:
			if (timer > 0f)
			{
				timer -= Time.unscaledDeltaTime;
				break;
			}
			// Only end credits hand control to the video launcher before hiding. Menu credits
			// return to the splash screen through HideUI.
			if (CurrentCreditType == CreditType.EndCredit)
			{
				SetBossVideoLauncher();
			}
			HideUI(instant: false);
			break;
		}
		// The content eases toward the target instead of jumping to it. It closes the fraction
		// unscaledDeltaTime * lerpSpeed of the remaining gap each frame, which is about 1/60 at 60
		// fps with lerpSpeed 1. Because this runs in every state, the content keeps settling after
		// the target stops.
		contentToScroll.anchoredPosition = Vector2.Lerp(contentToScroll.anchoredPosition, new Vector2(contentToScroll.anchoredPosition.x, currentPosTarget), Time.unscaledDeltaTime * lerpSpeed);
	}

	/// <summary>
	/// A special end calls ForceDeath, and any other end calls SetPart2. A null launcher does
	/// nothing.
	/// </summary>
	public void SetBossVideoLauncher()
	{
		if (nathalieVideoLauncher != null)
		{
			if (isSpecialEnd)
			{
				nathalieVideoLauncher.ForceDeath();
			}
			else
			{
				nathalieVideoLauncher.SetPart2();
			}
		}
	}
}
