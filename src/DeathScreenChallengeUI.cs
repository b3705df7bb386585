/*
 * Shows one end-of-run challenge on the death screen. Init sets the texts and resets the counter,
 * and Display starts the animator. FinishDisplay, typically called from an animation event, starts
 * Update counting from 0 to the challenge total along fillCurve, then onDisplayEnd is invoked.
 * InstantDisplay jumps straight to the total. Fill and animation run three times faster while
 * DeathScreenMainUI.IsSpeeded is true, so DeathScreenMainUI must be set before Update runs.
 */
using System;
using Magic.Gameplay.GameRun.Challenges;
using TMPro;
using UnityEngine;

public class DeathScreenChallengeUI : MonoBehaviour
{
	public Animator animator;

	public TextMeshProUGUI title;

	public TextMeshProUGUI description;

	public TextMeshProUGUI pointCounter;

	public AnimationCurve fillCurve;

	public float fillCounterDuration = 1f;

	public Action onDisplayEnd;

	protected float pointCount;

	protected bool waitAnimEnd;

	protected bool fillCounter;

	protected float fillTimer;

	public EndOfGameRunChallenge AssociatedChallenge { get; private set; }

	public DeathScreenUI DeathScreenMainUI { get; internal set; }

	public void Init(EndOfGameRunChallenge challenge)
	{
		AssociatedChallenge = challenge;
		pointCount = challenge.TotalValue;
		title.SetText(AssociatedChallenge.GetChallengeTitleTranslated());
		description.SetText(AssociatedChallenge.GetChallengeDescriptionTranslated());
		fillCounter = false;
		fillTimer = 0f;
		pointCounter.SetText("0");
	}

	public void Display()
	{
		waitAnimEnd = true;
		animator.SetBool("Display", value: true);
		base.gameObject.SetActive(value: true);
	}

	public void InstantDisplay()
	{
		animator.Play("Idle");
		base.gameObject.SetActive(value: true);
		int num = (int)pointCount;
		pointCounter.SetText(num.ToString());
		fillCounter = false;
	}

	public void Update()
	{
		if (fillCounter)
		{
			// With fillCounterDuration 1, the speeded fill completes in about a third of a second.
			fillTimer += Time.unscaledDeltaTime * (DeathScreenMainUI.IsSpeeded ? 3f : 1f);
			if (fillTimer > fillCounterDuration)
			{
				fillTimer = fillCounterDuration;
				fillCounter = false;
				if (onDisplayEnd != null)
				{
					onDisplayEnd();
				}
			}
			// Example: a curve value of 0.5 with 200 points shows 100. On the last frame the timer
			// is clamped, so the curve is evaluated at 1, after onDisplayEnd has already run.
			int num = (int)(fillCurve.Evaluate(fillTimer / fillCounterDuration) * pointCount);
			pointCounter.SetText(num.ToString());
		}
		if (animator != null)
		{
			animator.speed = (DeathScreenMainUI.IsSpeeded ? 3f : 1f);
		}
	}

	public void FinishDisplay()
	{
		fillCounter = true;
		fillTimer = 0f;
	}
}
