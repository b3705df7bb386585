/*
 * Shows a localized title, a description with an optional value formatted into it, and an optional
 * image. Init stores the terms. While the panel is enabled, its description is rendered again on
 * every language change.
 */
using UnityEngine;
using I2.Loc;
using TMPro;
using UnityEngine.UI;
using Magic.UI;

public class BasicPickableUI : UIModule
{
    public Localize titleText;
    public TextMeshProUGUI descriptionText;

    public Image image;

    string currentDescTerm;
    string currentValue;

    bool init;

    public void OnEnable()
    {
        LocalizationManager.OnLocalizeEvent += OnLocalizationChange;

        // Before the first Init there is no term to translate, so the refresh is skipped. After
        // Init, this catches up on a language change made while the panel was disabled.
        if(init)
        {
            UpdateDesc();
        }
    }

    public void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= OnLocalizationChange;
    }

    public virtual void Init(string title, string desc, string value, Sprite spriteImg)
    {
        titleText.Term = title;
        currentValue = value;

        currentDescTerm = desc;
        UpdateDesc();
        
        if(image != null)
        {
            image.sprite = spriteImg;
            image.gameObject.SetActive(spriteImg != null);
        }

        init = true;
    }

    void OnLocalizationChange()
    {
        UpdateDesc();
    }

    public void UpdateDesc()
    {
        var foundText = LocalizationManager.GetTranslation(currentDescTerm, true);
        // A null translation or a null value skips string.Format. For example, the text "Heals {0}
        // HP" with the value "5" becomes "Heals 5 HP".
        var newText = (foundText == null || currentValue == null) ? foundText : string.Format(foundText, currentValue);
        descriptionText.SetText(newText);
    }
}
