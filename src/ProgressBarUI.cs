using System.Collections;
using Magic.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar that shows a ratio. The main bar takes the new ratio at once; the auxiliary bar shows the
/// part gained or lost and catches up over transitionDuration (unscaled time).
/// </summary>
public class ProgressBarUI : UIModule
{
    public Image mainBar;
    public Image auxiliaryBar;
    public RectTransform progressBarRectTransform;
    public float transitionDuration = 0.5f;

    public Text textToFill;
    public TextMeshProUGUI textToFillTMP;
    public string textFormat = "{0}/{1}";

    protected bool isFillUpdateActive;

    private float maxValue;
    private float ratio;
    private Coroutine transition;

    public float MaxValue => maxValue;
    public float Ratio => ratio;

    /// <summary>True while the last change lowered the ratio and the auxiliary bar still trails.</summary>
    public bool IsDamaged { get; private set; }

    public float AuxiliaryRatio
    {
        get => auxiliaryBar ? auxiliaryBar.fillAmount : ratio;
        set
        {
            if (auxiliaryBar)
                auxiliaryBar.fillAmount = value;
        }
    }

    public Color MainBarColor
    {
        get => mainBar ? mainBar.color : Color.white;
        set
        {
            if (mainBar)
                mainBar.color = value;
        }
    }

    public Color AuxiliaryBarColor
    {
        get => auxiliaryBar ? auxiliaryBar.color : Color.white;
        set
        {
            if (auxiliaryBar)
                auxiliaryBar.color = value;
        }
    }

    /// <summary>A bar shows with the HUD or panel that holds it: no one displays it on its own.</summary>
    public override void Awake()
    {
        base.Awake();
        DisplayUI();
    }

    /// <summary>A full bar for a new maximum.</summary>
    public virtual void InitProgressBar(float maxValue)
    {
        this.maxValue = maxValue;
        ApplyNewProgressRatio(1f, true, true);
        UpdateValues(maxValue, maxValue);
    }

    /// <summary>Unless forced, a ratio equal to the current one changes nothing.</summary>
    public virtual void ApplyNewProgressRatio(float newRatio, bool force = false, bool instant = false)
    {
        ApplyNewProgressRatio(newRatio, transitionDuration, force, instant);
    }

    public void ApplyNewProgressRatio(float newRatio, float duration, bool force, bool instant = false)
    {
        newRatio = Mathf.Clamp01(newRatio);
        if (!force && Mathf.Approximately(newRatio, ratio))
            return;
        float before = ratio;
        ratio = newRatio;
        if (mainBar)
            mainBar.fillAmount = newRatio;
        if (transition != null)
        {
            StopCoroutine(transition);
            transition = null;
        }
        if (instant || duration <= 0f || !isActiveAndEnabled)
        {
            AuxiliaryRatio = newRatio;
            IsDamaged = false;
            isFillUpdateActive = false;
            return;
        }
        IsDamaged = newRatio < before;
        transition = StartCoroutine(Transition(newRatio, duration));
    }

    public virtual void UpdateValues(float val, float max)
    {
        string values = string.Format(textFormat, Mathf.RoundToInt(val), Mathf.RoundToInt(max));
        if (textToFill)
            textToFill.text = values;
        if (textToFillTMP)
            textToFillTMP.text = values;
    }

    /// <summary>Widens the bar by the share its maximum rose by (0.5 for 100 to 150).</summary>
    public void ApplyNewMaxLife(float increaseRatio)
    {
        if (progressBarRectTransform)
        {
            Vector2 size = progressBarRectTransform.sizeDelta;
            size.x *= 1f + increaseRatio;
            progressBarRectTransform.sizeDelta = size;
        }
        if (increaseRatio > 0f)
            BeginIncreaseMaxBar();
    }

    /// <summary>Called when the maximum rises, for the bar's feedback.</summary>
    protected virtual void BeginIncreaseMaxBar()
    {
    }

    private IEnumerator Transition(float target, float duration)
    {
        isFillUpdateActive = true;
        float from = AuxiliaryRatio;
        for (float time = 0f; time < duration; time += Time.unscaledDeltaTime)
        {
            AuxiliaryRatio = Mathf.Lerp(from, target, time / duration);
            yield return null;
        }
        AuxiliaryRatio = target;
        IsDamaged = false;
        isFillUpdateActive = false;
        transition = null;
    }
}
