/*
 * Video tab for resolution, full screen and vertical sync. Awake builds a table that maps "WxH"
 * labels to resolutions. Each enable fills the resolution entry with those labels and selects the
 * saved size. ApplyOptions runs only when an entry changed: it looks the chosen label back up,
 * passes its size and the full screen choice to GameOption, and sets vsync.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionsSubMenuPanelVideo : OptionsSubMenuPanel
{
    public OptionsEntryUI resolutionEntry;
    public OptionsEntryUI fullScreenEntry;
    public OptionsEntryUI borderEntry;
    public OptionsEntryUI targetMonitorEntry;
    public OptionsEntryUI vSync;
    public Dictionary<string, Resolution> allResolutions = new Dictionary<string, Resolution>();

    public override void Awake()
    {
        base.Awake();
        InitResolutionsList();
    }
    protected override void InitPanel()
    {
        resolutionEntry.SetUpEntry(GetAllResolution());
        // The saved size is formatted the same way as GetResolutionText, so it matches one of the
        // labels.
        resolutionEntry.SetValue(string.Format("{0}x{1}", SaveManager.GetSystemSavedData().GetOptionData.resolutionW, SaveManager.GetSystemSavedData().GetOptionData.resolutionH), true);
        fullScreenEntry.SetValue(Screen.fullScreen, true);
        vSync.SetValue(QualitySettings.vSyncCount > 0, true);
    }

    protected override bool AsValueChange()
    {
        return resolutionEntry.AsValueChange() || fullScreenEntry.AsValueChange()||vSync.AsValueChange();
    }

    private void InitResolutionsList()
    {
        allResolutions.Clear();
        foreach (Resolution current in GameOption.GetAllPosibleResolutions())
        {
            string currentText = GetResolutionText(current);
            // Labels ignore refresh rate, so a size listed more than once keeps its first
            // Resolution. For example, two 1920x1080 modes give a single label.
            if (!allResolutions.ContainsKey(currentText))
            {
                allResolutions.Add(GetResolutionText(current), current);
            }
        }
    }
    private string GetResolutionText(Resolution resolution)
    {
        return string.Format("{0}x{1}", resolution.width, resolution.height);
    }

    private Resolution GetResolution(string text)
    {
        // An unknown label throws KeyNotFoundException, so the entry should only hold labels
        // returned by GetAllResolution.
        return allResolutions[text];
    }

    public string[] GetAllResolution()
    {
        string[] tempResolutionsText = new string[allResolutions.Count];
        int i = 0;
        // Labels come out in the dictionary's enumeration order.
        foreach(KeyValuePair<string,Resolution> pair in allResolutions)
        {
            tempResolutionsText[i] = pair.Key;
            i++;
        }
        return tempResolutionsText;
    }
    public override void ApplyOptions()
    {
        if (!AsValueChange()) { return; }
        base.ApplyOptions();
        Resolution newresolution = GetResolution(resolutionEntry.GetStringValue());

        GameOption.SetNewResolution(newresolution.width, newresolution.height, fullScreenEntry.GetBoolValue());
        resolutionEntry.SetValue(string.Format("{0}x{1}",newresolution.width,newresolution.height), true);


        // Unity's object test skips vsync when no vSync entry is assigned.
        if (vSync)
        {
            GameOption.SetVSync(vSync.GetBoolValue());
        }
    }
}
