/*
 * Wraps one options row behind shared set, get and change-detection methods; the row is a toggle,
 * a slider or a string value chooser, chosen by type. SetValue with asInitialValue records a
 * baseline that AsValueChange compares the live control against. Value changes from the toggle or
 * chooser run their actions and the onValueChange callback. Selection drives the animator's
 * Selected flag. When displayTooltip is on, it also shows the tooltip module after
 * durationBeforeDisplay seconds of unscaled time.
 */
using Magic.Helpers;
using Magic.UI;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OptionsEntryUI : MonoBehaviour
{
    public enum EntryType
    {
        Toggle,
        Slider,
        ValueChooser
    }

    public EntryType type = EntryType.ValueChooser;

    public Toggle toggle;
    public StringValueChooser valueChooser;
    public Slider slider;

    public Animator animator;

    public bool displayTooltip;
    [I2Term]
    public string tooltipTerm;
    public float durationBeforeDisplay = .5f;
    public UIModule tooltipModule;
    public I2.Loc.Localize[] localizeText;

    public bool IsSelected { get; private set; }
    public bool NextSelSilent { get; set; } = false;

    public GameAction[] onSelectActions;
    public GameAction[] onChangeToggleValueActions;
    public GameAction[] onChangeValueChooserActions;

    public Action onValueChange;

    private float initialFloatValue;
    private string initialStringValue;

    private bool initialBoolValue;

    private float timer;

    public void OnEnable()
    {
        if (toggle)
            toggle.onValueChanged.AddListener((bool a) => ToggleValueChanged());

        if (valueChooser)
            valueChooser.onValueChanged += OnValueChooserValueChange;

        if (displayTooltip)
        {
            for (int i = 0; i < localizeText.Length; i++)
            {
                localizeText[i].Term = tooltipTerm;
            }
        }

        // Showing and then hiding instantly leaves the tooltip module in its hidden state when the
        // entry is enabled.
        if (displayTooltip)
        {
            tooltipModule.DisplayUI(true);
            tooltipModule.HideUI(true);
        }
    }

    public void OnDisable()
    {
        IsSelected = false;

        if (toggle)
            toggle.onValueChanged.RemoveAllListeners();

        if (valueChooser)
            valueChooser.onValueChanged -= OnValueChooserValueChange;

        if (displayTooltip)
            tooltipModule.HideUI(true);
    }

    public void ToggleValueChanged()
    {
        onChangeToggleValueActions?.Execute(this);
        onValueChange?.Invoke();
    }

    public void OnValueChooserValueChange()
    {
        onChangeValueChooserActions?.Execute(this);
        onValueChange?.Invoke();
    }

    public void SetUpEntry(string[] possibleValues)
    {
        // Only value choosers take a list of values; other types ignore the call.
        switch (type)
        {
            case EntryType.ValueChooser:
            {
                valueChooser.allPossibleValues = possibleValues;
            }
            break;

            default:
                break;
        }
    }

    public void SetValue(float value, bool asInitialValue = false)
    {
        switch (type)
        {
            case EntryType.Slider:
            {
                slider.value = value;
            }
            break;

            case EntryType.ValueChooser:
            {
                // The chooser snaps to its closest entry for the number's text.
                valueChooser.SetClosestValueIndex(value.ToString());
            }
            break;
        }

        if (asInitialValue)
        {
            initialFloatValue = value;
            // The baseline string is read back after snapping, so it matches what the chooser
            // actually shows.
            initialStringValue = GetStringValue();
        }
    }

    public void SetValue(string value, bool asInitialValue = false)
    {
        switch (type)
        {
            case EntryType.Slider:
            {
                // float.Parse throws on text that is not a number.
                slider.value = float.Parse(value);
            }
            break;

            case EntryType.ValueChooser:
            {
                valueChooser.SetClosestValueIndex(value);
            }
            break;
        }

        if (asInitialValue)
        {
            initialStringValue = value;
            if (type == EntryType.Slider)
                initialFloatValue = slider.value;
        }
    }

    public void SetValue(bool value, bool asInitialValue = false)
    {
        switch (type)
        {
            case EntryType.Toggle:
            {
                toggle.isOn = value;
            }
            break;
        }

        if (asInitialValue)
            initialBoolValue = value;
    }

    public bool GetBoolValue()
    {
        switch (type)
        {
            case EntryType.Toggle:
                return toggle.isOn;

            default:
                return false;
        }
    }

    public float GetFloatValue()
    {
        switch (type)
        {
            case EntryType.Slider:
                return slider.value;

            case EntryType.ValueChooser:
            {
                return float.Parse(valueChooser.GetCurrentValue());
            }

            default:
                // Toggles have no number and get -1.
                return -1f;
        }
    }

    public string GetStringValue()
    {
        switch (type)
        {
            case EntryType.Toggle:
                return toggle.isOn.ToString();

            case EntryType.Slider:
                return slider.value.ToString();

            case EntryType.ValueChooser:
            {
                return valueChooser.GetCurrentValue();
            }

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Compares against the baseline from the last SetValue call made with asInitialValue. Before
    /// any such call, the baselines are the field defaults: false, 0 and null.
    /// </summary>
    public bool AsValueChange()
    {
        switch (type)
        {
            case EntryType.Toggle:
                return initialBoolValue != toggle.isOn;

            case EntryType.Slider:
                return initialFloatValue != slider.value;

            case EntryType.ValueChooser:
            {
                return initialStringValue != valueChooser.currentValue;
            }

            default:
                return false;
        }
    }

    public void OnSelect()
    {
        // Repeated select calls are ignored until OnUnSelect clears IsSelected, so the actions and
        // the tooltip timer start once per selection.
        if (IsSelected)
            return;

        IsSelected = true;
        animator.SetBool("Selected", true);

        // NextSelSilent suppresses the select actions for one selection and then resets.
        if (!NextSelSilent)
            onSelectActions?.Execute(this);
        else if (NextSelSilent)
            NextSelSilent = false;

        if (displayTooltip)
        {
            // Restarts the countdown that Update uses to show the tooltip.
            timer = durationBeforeDisplay;
        }
    }

    public void OnUnSelect()
    {
        IsSelected = false;
        animator.SetBool("Selected", false);

        if (displayTooltip)
        {
            // The tooltip hides with its transition here, unlike the instant hide in OnDisable.
            tooltipModule.HideUI(false);
        }
    }

    public void Update()
    {
        if (!IsSelected)
            return;

        if (timer > 0f && displayTooltip)
        {
            timer -= Time.unscaledDeltaTime;

            if (timer <= 0f)
            {
                // Zeroing the timer makes the tooltip show only once per selection.
                timer = 0f;

                tooltipModule.DisplayUI(false);
            }
        }
    }
}
