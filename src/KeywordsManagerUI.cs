using System.Collections.Generic;
using I2.Loc;
using Magic.UI;
using TMPro;
using UnityEngine;

/// <summary>
/// The panels explaining the keywords of the texts beside it, one per keyword: a panel's first
/// text is the keyword's title, its second the description.
/// </summary>
public class KeywordsManagerUI : UIModule
{
    public GameObject panelPrefab;
    public Transform panelsParent;

    private readonly List<GameObject> panels = new List<GameObject>();
    private readonly List<KeywordsList.KeywordInfo> shown = new List<KeywordsList.KeywordInfo>();

    /// <summary>Forgets the keywords shown, before the texts are refreshed and add theirs again.</summary>
    public void ReinitPanels()
    {
        shown.Clear();
        foreach (GameObject panel in panels)
            panel.SetActive(false);
    }

    public void AddKeyword(KeywordsList.KeywordInfo keyword)
    {
        if (keyword == null || shown.Contains(keyword))
            return;
        shown.Add(keyword);
        if (panelPrefab == null)
            return;
        if (panels.Count < shown.Count)
            panels.Add(Instantiate(panelPrefab, panelsParent ? panelsParent : transform));
        GameObject panel = panels[shown.Count - 1];
        panel.SetActive(true);
        TextMeshProUGUI[] texts = panel.GetComponentsInChildren<TextMeshProUGUI>(true);
        if (texts.Length > 0)
            texts[0].SetText(LocalizationManager.GetTermTranslation(keyword.titleTerm) ?? keyword.keywordName);
        if (texts.Length > 1)
            texts[1].SetText(LocalizationManager.GetTermTranslation(keyword.descriptionTerm) ?? string.Empty);
    }
}
