/*
 * Shows one modifier line of a weapon info panel. SetUpModifier stores a localization term, color,
 * icon, prefix and optional value, and RefreshModifier builds the shown text from them. While
 * enabled, the line translates itself again on each localization change, refreshing only its text.
 * IsSameOnDifferentColor lets a caller find an existing line that differs only in color and
 * recolor it through ChangeColor.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponInfoModifierLineUI : MonoBehaviour
{
    private string currentTerm;
    private string currentColor;
    private Sprite currentSprite;
    private string currentPrefix;
    private bool needToOverrideValue;
    private string valueText;

    public TextMeshProUGUI text;
    public Image image;
    public DAChangeInputAndKeywordInText changeInputText;

    public KeywordsManagerUI AttachedKeywordsUI { get; private set; }

    public void OnEnable()
    {
        LocalizationManager.OnLocalizeEvent += OnLocalizationChange;
    }
    public void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= OnLocalizationChange;
    }

    public void SetUpModifier(string newTerm, string newColor, Sprite newSprite, string prefix, string overrideValue, KeywordsManagerUI keywordsUI)
    {
        currentTerm = newTerm;
        currentColor = newColor;
        currentSprite = newSprite;
        AttachedKeywordsUI = keywordsUI;
        currentPrefix = prefix;
        // Any non-empty override is later inserted into the translated text as its format
        // argument.
        needToOverrideValue = overrideValue != "";
        valueText = overrideValue;
        RefreshModifier();
    }

    private void RefreshModifier(bool onlyText = false)
    {
        if (text != null)
        {
            string search;
            if (string.IsNullOrEmpty(currentTerm))
                search = currentPrefix + "Unknow modifier name";
            else
                search = currentPrefix + LocalizationManager.GetTermTranslation(currentTerm);
            if (!string.IsNullOrEmpty(currentColor))
                search = string.Format("<color={0}>{1}</color>", currentColor, search);

            if (needToOverrideValue)
                search = string.Format(search, valueText);

            text.SetText(search);
        }

        // Localization and color changes pass onlyText, which leaves the icon and keyword panel as
        // they are.
        if (!onlyText && image != null)
        {
            if (currentSprite != null)
            {
                image.gameObject.SetActive(true);
                image.sprite = currentSprite;
            }
            else
                image.gameObject.SetActive(false);
        }

        if (!onlyText && changeInputText != null)
        {
            changeInputText.keywordsUI = AttachedKeywordsUI;
            changeInputText.Refresh(true);
        }
    }

    private void OnLocalizationChange()
    {
        RefreshModifier(true);
    }

    public void ChangeColor(string newColor)
    {
        currentColor = newColor;
        RefreshModifier(true);
    }

    public bool IsSameOnDifferentColor(string newTerm, Sprite newSprite, string prefix, string overrideValue)
    {
        // Color is left out of the comparison on purpose, so the caller can recolor the line
        // instead of rebuilding it.
        return newTerm == currentTerm && newSprite == currentSprite && prefix == currentPrefix && overrideValue == valueText;
    }
}
