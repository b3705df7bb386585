/*
 * A player health bar built on ProgressBarUI. It keeps the heal and damage bar colours, shows
 * barrier charge icons, and plays a hit animation and a low-life effect through the events
 * LinkToPlayer subscribes to. While the fill updates, it keeps a max-health marker on the bar's
 * right edge.
 */
using Magic.Gameplay;
using Magic.UI;
using TMPro;
using UnityEngine;

public class DeathApprenticeLifeBarUI : ProgressBarUI
{
	public RectTransform maxHealthFX;

	[HideInInspector]
	public float maxLife;

	[HideInInspector]
	public float Life;

	[HideInInspector]
	public bool fillUpdateActive;

	[HideInInspector]
	public bool isPlayerDamaged;

	public GameObject barrierBarBackground;

	public GameObject[] barrierChargeIcon;

	public Animator animator;

	public GameObject lowLifeEffect;

	public GameObject enlargeVFX;

	public GameAction[] enlargeAction;

	public Color healedColor = Color.green;

	public Color damageColor = Color.red;

	public string damageAnimParam = "Damage";

	public override void InitProgressBar(float maxValue)
	{
		maxLife = maxValue;
		// Clears the auxiliary ratio, the enlarge effect and the barrier display before the base
		// initialisation runs.
		base.AuxiliaryRatio = 0f;
		enlargeVFX.SetActive(value: false);
		UpdateBarrierUI(0);
		base.InitProgressBar(maxValue);
	}

	public override void ApplyNewProgressRatio(float newRatio, bool force = false, bool instant = false)
	{
		base.ApplyNewProgressRatio(newRatio, force, instant);
		// Life stores the ratio as a percentage, not as absolute health; 0.35 gives 35.
		Life = newRatio * 100f;
		if (base.AuxiliaryBarColor != healedColor)
		{
			base.AuxiliaryBarColor = healedColor;
		}
		if (base.MainBarColor != damageColor)
		{
			base.MainBarColor = damageColor;
		}
	}

	public void UpdateBarrierUI(int barrierStack)
	{
		if (barrierStack > 0)
		{
			barrierBarBackground.SetActive(value: true);
			for (int i = 0; i < barrierChargeIcon.Length; i++)
			{
				// Icons below the stack count are active. A stack of 2 with 4 icons shows the
				// first two. A stack of 0 or less hides only the background and leaves the icon
				// states as they were.
				barrierChargeIcon[i].SetActive(i < barrierStack);
			}
		}
		else
		{
			barrierBarBackground.SetActive(value: false);
		}
	}

	private void Update()
	{
		fillUpdateActive = isFillUpdateActive;
		isPlayerDamaged = base.IsDamaged;
		if (isFillUpdateActive && maxHealthFX)
		{
			// Adding the rect's xMax to the bar's anchored x puts the marker on the bar's right
			// edge.
			maxHealthFX.anchoredPosition = new Vector2(progressBarRectTransform.anchoredPosition.x + progressBarRectTransform.rect.xMax, maxHealthFX.anchoredPosition.y);
		}
	}

	public void LinkToPlayer(DamageReceiver damageReceiver, ClassicHealthManager health)
	{
		damageReceiver.OnReceiveHit += OnReceiveHit;
		health.OnLowLifeStatusChange += OnLowLifeStatusChange;
	}

	private void OnReceiveHit(FightCollider obj)
	{
		animator.Play(damageAnimParam);
	}

	private void OnLowLifeStatusChange(bool lowLifeStatus)
	{
		lowLifeEffect.SetActive(lowLifeStatus);
	}

	protected override void BeginIncreaseMaxBar()
	{
		// Skipped when there is no player or the player is in the "Wait" state. Turning the effect
		// off and then on restarts it even if it is already active.
		if (!(PlayerSpawner.GetFirstPlayer() == null) && (!PlayerSpawner.GetFirstPlayer() || !((UserControllable)PlayerSpawner.GetFirstPlayer()).Statemachine.IsStateActive("Wait")))
		{
			enlargeVFX.SetActive(value: false);
			enlargeVFX.SetActive(value: true);
			for (int i = 0; i < enlargeAction.Length; i++)
			{
				enlargeAction[i].Action(this);
			}
		}
	}

	public override void UpdateValues(float val, float max)
	{
		if (textToFill)
		{
			// CeilToInt means a fraction of health such as 0.2 still shows as 1. The format
			// receives the value first and the maximum second.
			textToFill.text = string.Format(textFormat, Mathf.CeilToInt(val), Mathf.CeilToInt(max));
		}
		if (textToFillTMP)
		{
			textToFillTMP.text = string.Format(textFormat, Mathf.CeilToInt(val), Mathf.CeilToInt(max));
		}
	}
}
