using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Validates when its button is held for validationTime (unscaled), then each frame it stays held
/// until ReinitTimer starts the hold over; the fill shows the progress. Released, the fill runs
/// back down to zero.
/// </summary>
public abstract class LongPressValidationUI : MonoBehaviour
{
    public Image fillImage;
    public float validationTime = 1f;

    private float timer;
    private bool pressing;

    public event Action OnBeginValidation;
    public event Action OnValidate;
    public event Action OnReleaseButton;
    public event Action OnValidationBackToZero;

    /// <summary>While set, presses are ignored.</summary>
    public bool Disable { get; set; }

    public abstract bool IsButtonPressed();

    /// <summary>A new hold time; the progress starts again from zero.</summary>
    public void ReinitTimer(float time)
    {
        validationTime = time;
        timer = 0f;
        UpdateFill();
    }

    private void Update()
    {
        bool pressed = !Disable && IsButtonPressed();
        if (pressed)
        {
            if (!pressing && timer <= 0f)
                OnBeginValidation?.Invoke();
            pressing = true;
            timer = Mathf.Min(timer + Time.unscaledDeltaTime, validationTime);
            if (timer >= validationTime)
            {
                OnValidate?.Invoke();
            }
        }
        else
        {
            if (pressing)
                OnReleaseButton?.Invoke();
            pressing = false;
            if (timer > 0f)
            {
                timer -= Time.unscaledDeltaTime;
                if (timer <= 0f)
                {
                    timer = 0f;
                    OnValidationBackToZero?.Invoke();
                }
            }
        }
        UpdateFill();
    }

    private void UpdateFill()
    {
        if (fillImage)
            fillImage.fillAmount = validationTime > 0f ? timer / validationTime : 0f;
    }
}
