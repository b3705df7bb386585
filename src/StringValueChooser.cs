using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Picks one of a list of texts; the menu's arrows and left/right moves step through them. Its
/// text shows the current value, translated when the value is a localization term.
/// </summary>
public class StringValueChooser : MonoBehaviour, IMoveHandler
{
    public string[] allPossibleValues = new string[0];
    public string currentValue;
    public bool loop = true;
    public TMPro.TextMeshProUGUI valueText;

    private int currentIndex;

    /// <summary>
    /// Raised when a step changes the value, not when the value is set from code.
    /// </summary>
    public event Action onValueChanged;

    public string GetCurrentValue()
    {
        return currentValue;
    }

    /// <summary>
    /// Takes the value equal to the text, else, for numbers, the numerically closest one, else the
    /// first.
    /// </summary>
    public void SetClosestValueIndex(string value)
    {
        if (allPossibleValues == null || allPossibleValues.Length == 0)
        {
            currentValue = value;
            ShowValue();
            return;
        }
        int index = Array.IndexOf(allPossibleValues, value);
        if (index < 0)
        {
            index = 0;
            if (float.TryParse(value, out float number))
            {
                float bestDistance = float.MaxValue;
                for (int i = 0; i < allPossibleValues.Length; i++)
                {
                    if (float.TryParse(allPossibleValues[i], out float candidate) && Mathf.Abs(candidate - number) < bestDistance)
                    {
                        bestDistance = Mathf.Abs(candidate - number);
                        index = i;
                    }
                }
            }
        }
        currentIndex = index;
        currentValue = allPossibleValues[index];
        ShowValue();
    }

    /// <summary>
    /// Moves by offset values (the left arrow -1, the right one +1), wrapping round when loop.
    /// </summary>
    public void Step(int offset)
    {
        if (allPossibleValues == null || allPossibleValues.Length == 0)
        {
            return;
        }
        int count = allPossibleValues.Length;
        int index = loop ? ((currentIndex + offset) % count + count) % count : Mathf.Clamp(currentIndex + offset, 0, count - 1);
        if (index == currentIndex && allPossibleValues[index] == currentValue)
        {
            return;
        }
        currentIndex = index;
        currentValue = allPossibleValues[index];
        ShowValue();
        onValueChanged?.Invoke();
    }

    private void ShowValue()
    {
        if (valueText != null)
        {
            valueText.text = I2.Loc.LocalizationManager.GetTranslation(currentValue) ?? currentValue;
        }
    }

    public void OnMove(AxisEventData eventData)
    {
        if (eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right)
        {
            Step(eventData.moveDir == MoveDirection.Left ? -1 : 1);
        }
    }
}
