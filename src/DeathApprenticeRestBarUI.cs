/*
 * A progress bar that only adds a CanvasGroup reference.
 */
using UnityEngine;

public class DeathApprenticeRestBarUI : ProgressBarUI
{
	public CanvasGroup canvasGroup;
}
