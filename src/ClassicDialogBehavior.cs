/*
 * Runs a dialog while holding the first player in place: its state machine goes to Wait and its
 * DamageReceiver gains this object as an invincibility source, and both are reverted when the
 * dialog ends. The end, next-line and line-completed handlers are added on start and removed in
 * OnDialogEnd before the base end logic runs.
 */
using System;
using Magic;
using Magic.UI;
using UnityEngine;

public class ClassicDialogBehavior : NPCDialogBehaviour
{
	/// <summary>
	/// Passed to LaunchDialog as its second argument.
	/// </summary>
	public bool needConfirmation = true;

	protected override void OnDialogStart()
	{
		EnablePlayerController(enable: false);
		SingletonNoEdit<DialogManagerUI>.singleton.onDialogEnd += OnDialogEnd;
		SingletonNoEdit<DialogManagerUI>.singleton.onNextLine += OnNextLine;
		// This handler is unsubscribed in OnDialogEnd, like the others.
		SingletonNoEdit<DialogManagerUI>.singleton.onLineCompleted += OnLineCompleted;
		SingletonNoEdit<DialogManagerUI>.singleton.LaunchDialog(CurrentDialog.dialogLinesData.dialogLines, needConfirmation, -1f, null, false, null, false);
	}

	private void OnLineCompleted(DialogLine line)
	{
		// Passes false for each line as it completes.
		EnableUpdatableGameActionOnLine(line, false);
	}

	protected override void OnDialogEnd()
	{
		SingletonNoEdit<DialogManagerUI>.singleton.onDialogEnd -= OnDialogEnd;
		SingletonNoEdit<DialogManagerUI>.singleton.onNextLine -= OnNextLine;
		SingletonNoEdit<DialogManagerUI>.singleton.onLineCompleted -= OnLineCompleted;
		EnablePlayerController(enable: true);
		base.OnDialogEnd();
	}

	private void EnablePlayerController(bool enable)
	{
		UserControllableSimple firstPlayer = PlayerSpawner.GetFirstPlayer();

		// The (object) cast compares the raw reference, while the check below uses Unity's
		// overloaded null comparison.
		if ((object)firstPlayer != null)
		{
			((UserControllable)firstPlayer).Statemachine.TransitionTo(enable ? "NormalMovement" : "Wait");
		}

		if (firstPlayer != null)
		{
			// Without a DamageReceiver, only the state transition above applies.
			if (!firstPlayer.controller.TryGetSpecificBehavior<DamageReceiver>(out var behavior))
			{
				return;
			}
			if (!enable)
			{
				behavior.AddInvincibleSource(this);
			}
			else
			{
				behavior.RemoveInvincibleSource(this);
			}
		}
	}
}
