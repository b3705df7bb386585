/*
 * Shows rest-attack feedback: a progress bar, a ready image and effect at full charge, and speed
 * lines plus a vignette while the attack runs. Stopping can be immediate or delayed. A delay only
 * counts down while a caller invokes UpdateRestTimer each frame, and on expiry the effects are
 * hidden and endOfRestAtk is raised.
 */
using System;
using UnityEngine;
using Magic.UI;

public class RestWeaponUI : UIModule
{

	public DeathApprenticeRestBarUI restBar;
	public UIModule Vignette;
	public UIModule speedLineFX;

	public GameObject RestReadyImage;
	public GameObject fullBarRestVFX;
	public GameObject currentLifeFxFeedback;

	public Action endOfRestAtk;
	private bool stopTimerActive;
	private float hideTimer;

	public void Init()
	{
		DesactivateEngagedFX();
	}

	public void UpdateProgressBar(float restRatio, bool force = false)
	{
		restBar.ApplyNewProgressRatio(restRatio, force);
		
		if (currentLifeFxFeedback)
		{
			// Example: a ratio of 0.04 hides the life feedback and 0.05 shows it. Only a ratio of
			// 1 or more shows the ready image and full-bar effect.
			if (restRatio >= 0.05f)
			{
				
				currentLifeFxFeedback?.SetActive(true);
			}
			else
			{
				currentLifeFxFeedback?.SetActive(false);
			}
		}

		if (restRatio >= 1f)
		{
			RestReadyImage.SetActive(true);
			fullBarRestVFX.SetActive(true);
		}
		else
		{
			RestReadyImage.SetActive(false);
			fullBarRestVFX.SetActive(false);
		}
	}

	public void FXOnRestAttackStart()
    {
		speedLineFX.DisplayUI(false);
    }

    public void StopRestAttackFeedbackWithDelay(float delay)
    {
		hideTimer = delay;
		stopTimerActive = true;
    }

	public void ForceStopRestAttackFeedback()
    {
		StopRestAttackFeedback();
		hideTimer = 0;
		stopTimerActive = false;
    }

	private void StopRestAttackFeedback()
    {
		speedLineFX.HideUI(false);
		Vignette.HideUI(false);
		RestReadyImage.SetActive(false);
		endOfRestAtk?.Invoke();
	}

	public void UpdateRestTimer()
    {
		if (stopTimerActive)
        {
			if(hideTimer <= 0)
            {
				ForceStopRestAttackFeedback();
			} else
            {
				// Uses scaled time, so the delay does not run out while time scale is zero.
				hideTimer -= Time.deltaTime;
			}
        }
    }

	public void ActivateEngagedFX()
    {
		Vignette.DisplayUI(false);
		RestReadyImage.SetActive(false);
	}

	public void DesactivateEngagedFX()
    {
		Vignette.HideUI(false);
		RestReadyImage.SetActive(true);
	}
}
