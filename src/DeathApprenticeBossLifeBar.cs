/*
 * A boss health bar that adds a swappable portrait image to the shared progress bar behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathApprenticeBossLifeBar : ProgressBarUI
{
	[Space]
	public Image bossPortrait;

	public override void InitProgressBar(float maxValue)
	{
		base.InitProgressBar(maxValue);
	}

	public void ChangePortrait(Sprite portraitSprite)
	{
		bossPortrait.sprite = portraitSprite;
		if (portraitSprite != null)
		{
			// The pivot matches the sprite's own pivot, normalised by its rect. For example, pivot
			// (64, 0) on a 128x256 sprite gives (0.5, 0), so the sprite's pivot point lands on the
			// anchor. A null sprite leaves the layout unchanged.
			bossPortrait.rectTransform.pivot = new Vector2(bossPortrait.sprite.pivot.x / bossPortrait.sprite.rect.width, bossPortrait.sprite.pivot.y / bossPortrait.sprite.rect.height);
			bossPortrait.rectTransform.anchoredPosition = Vector2.zero;
			bossPortrait.SetNativeSize();
		}
	}
}
