/*
 * Shows a pausing tutorial window that closes on the Validate button, with optional FMOD one-shot
 * sounds on open and close.
 */
using FMODUnity;
using Magic;
using Magic.Helpers;
using Magic.UI;
using Rewired;
using System;

public class UITutorialWindow : UIModule
{
	public EventReference openEvt;
	public EventReference closeEvt;

	bool inputDisable;

	public override void DisplayUI(bool instant = true)
	{
		base.DisplayUI(instant);

		// Pauses the game and enables the menu input rule on the PauseManager singleton cast to
		// DAPauseManager.
		PauseManager.PauseGame();
        (SingletonNoEdit<PauseManager>.singleton as DAPauseManager).EnableMenuInputRule(true);

        // Events are checked with IsNull, so an unset reference plays nothing.
        if (!openEvt.IsNull)
			MagicAudio.PlayOneShot(openEvt.Guid, transform.position);

		inputDisable = true;
		// Input is ignored for 0.5 (the delay passed to RunAfter), so the press that opened the
		// window does not close it.
		MagicUtility.RunAfter(() => { inputDisable = false; }, 0.5f);
	}

	public override void HideUI(bool instant = true)
	{
		base.HideUI(instant);

        (SingletonNoEdit<PauseManager>.singleton as DAPauseManager).EnableMenuInputRule(false);

        if (!closeEvt.IsNull)
			MagicAudio.PlayOneShot(closeEvt.Guid, transform.position);

        PauseManager.ResumeGame();
		
		// Input stays disabled after hiding and is only re-enabled by the delayed callback from
		// the next DisplayUI.
		inputDisable = true;
	}

	public void Update()
	{
		if (!inputDisable && ReInput.players.Players[0].GetButtonDown(RewiredActions.Validate))
		{
			HideUI();
		}
	}
}
