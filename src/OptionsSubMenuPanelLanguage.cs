/*
 * Handles the tab for text language, vibration and four in-game toggles. The language list is
 * built from the localization manager as prefixed term names. A change in the language entry
 * applies options at once through OnTextChange. ApplyOptions switches the language when the
 * stripped name is known, refreshes that entry's labels, and writes vibration and the toggles. It
 * then rebuilds the list and reloads every entry. SaveOptions writes the same vibration and
 * toggles but leaves the language alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using I2.Loc;

public class OptionsSubMenuPanelLanguage : OptionsSubMenuPanel
{
    public OptionsEntryUI textLanguageEntry;
    public OptionsEntryUI vibration;
    public OptionsEntryUI autoFlipEntry;
    public OptionsEntryUI dashHelperEntry;
    public OptionsEntryUI displayTimerEntry;
    public OptionsEntryUI displayDamagesEntry;


    public string languagesTermCategorie = "Languages/";
    private List<string> allLanguage;

    public override void Awake()
    {
        base.Start();
        InitAllLanguages();
    }

    private void InitAllLanguages()
    {
        // Distinct drops repeated names, and the Description column is removed. Each remaining
        // name becomes a term key: with the default prefix, English becomes Languages/English,
        // with trailing spaces trimmed.
        allLanguage = LocalizationManager.GetAllLanguages(true).Distinct().ToList<string>();
        if (allLanguage.Contains("Description"))
        {
            allLanguage.Remove("Description");
        }

        for(int i=0; i<allLanguage.Count; i++)
        {
            allLanguage[i] = languagesTermCategorie + allLanguage[i];
            allLanguage[i] = allLanguage[i].TrimEnd();
        }
    }

    public override void OnEnable()
    {
        // base.OnEnable runs InitPanel against the list built in Awake or in the previous enable,
        // and the list is rebuilt right after.
        base.OnEnable();
        InitAllLanguages();
        // This handler is removed again in OnDisable, so repeated enables do not stack handlers.
        textLanguageEntry.onValueChange += OnTextChange;
    }

    public void OnDisable()
    {
        textLanguageEntry.onValueChange -= OnTextChange;
    }

    private void OnTextChange()
    {
        ApplyOptions();
    }

    protected override void InitPanel()
    {
        textLanguageEntry.SetUpEntry(allLanguage.ToArray());
        // The current language gets the same prefix, so it matches an item of the list.
        textLanguageEntry.SetValue(languagesTermCategorie + LocalizationManager.CurrentLanguage, false);
        vibration.SetValue(GameOption.GetVibration(),true);
        DA_AllSavedData saves = SaveManager.singleton.AllSavedData as DA_AllSavedData;
        // If the save data is not a DA_AllSavedData, the four in-game entries keep the values they
        // already had.
        if (saves != null)
        {
            autoFlipEntry.SetValue(saves.InGameOptions.autoFlipEnabled, true);
            dashHelperEntry.SetValue(saves.InGameOptions.dashHelperEnabled, true);
            displayTimerEntry.SetValue(saves.InGameOptions.displayTimer, false);
            displayDamagesEntry.SetValue(saves.InGameOptions.displayDamages, true);
        }
    }

    protected override bool AsValueChange()
    {
        return textLanguageEntry.AsValueChange()|| vibration.AsValueChange() || dashHelperEntry.AsValueChange() || autoFlipEntry.AsValueChange() || displayTimerEntry.AsValueChange() || displayDamagesEntry.AsValueChange();
    }
    public override void ApplyOptions()
    {
        // Returning before anything is written means an unchanged panel never sets IsApplied.
        if (!AsValueChange()) { return; }

        string newLang = textLanguageEntry.GetStringValue();
        if (newLang != null && newLang.StartsWith(languagesTermCategorie))
        {
            newLang = newLang.Substring(languagesTermCategorie.Length);
        }
        // The entry value carries the category prefix, which is removed first; the language is only
        // switched when HasLanguage accepts the remaining name.
        if (LocalizationManager.HasLanguage(newLang))
        {
            LocalizationManager.CurrentLanguage = newLang;
            SaveManager.GetSystemSavedData().GetOptionData.textLanguage = newLang;
            for (int i = 0; i < textLanguageEntry.localizeText.Length; i++)
            {
                //since all localize group is same assembly, refreh all text will change after a input change
                textLanguageEntry.localizeText[i].GetComponentInChildren<Text>().text = "";
                // Clearing the text first and then forcing OnLocalize makes each label show its
                // translation in the newly chosen language.
                textLanguageEntry.localizeText[i].OnLocalize(true);
            }
        }
        GameOption.SaveVibration(vibration.GetBoolValue());
        DA_AllSavedData saves = SaveManager.singleton.AllSavedData as DA_AllSavedData;
        if (saves != null)
        {
            saves.InGameOptions.autoFlipEnabled = autoFlipEntry.GetBoolValue();
            saves.InGameOptions.dashHelperEnabled = dashHelperEntry.GetBoolValue();
            saves.InGameOptions.displayTimer = displayTimerEntry.GetBoolValue();
            saves.InGameOptions.displayDamages = displayDamagesEntry.GetBoolValue();
        }

        base.ApplyOptions();

        // Rebuilding the list and reloading the entries shows the names in the new language along
        // with the stored values.
        InitAllLanguages();
        InitPanel();
    }

    public override void SaveOptions()
    {
        base.SaveOptions();
        GameOption.SaveVibration(vibration.GetBoolValue());
        DA_AllSavedData saves = SaveManager.singleton.AllSavedData as DA_AllSavedData;
        if (saves != null)
        {
            saves.InGameOptions.autoFlipEnabled = autoFlipEntry.GetBoolValue();
            saves.InGameOptions.dashHelperEnabled = dashHelperEntry.GetBoolValue();
            saves.InGameOptions.displayTimer = displayTimerEntry.GetBoolValue();
            saves.InGameOptions.displayDamages = displayDamagesEntry.GetBoolValue();
        }
    }
}
