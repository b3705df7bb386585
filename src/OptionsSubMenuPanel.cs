/*
 * Base class for one options tab that tracks whether its edits have been applied. Enabling a panel
 * clears IsApplied, lets the subclass fill its entries through InitPanel, and leaves focusing
 * firstSelectedEntry to the next Update. Subclasses report edits through AsValueChange.
 * CanExitSubMenu blocks leaving only when validation is required, a value changed, and
 * ApplyOptions has not run since the panel was enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Magic.UI;

public abstract class OptionsSubMenuPanel : UIModule
{
    public bool IsApplied { get; set; }
    public OptionsMenuUI MainUI { get; set; }
    [Header("Default")]
    public bool needValidationWhenValueChange; //eg. video, need validation to save options like resolution will change
    public GameObject firstSelectedEntry;

    private bool needFirstSel;
    public virtual void OnEnable()
    {
        IsApplied = false;
        InitPanel();
        needFirstSel = true;
    }
    protected abstract void InitPanel();
    public virtual void Update()
    {
        if (needFirstSel)
        {
            DoFirstSel();
        }
    }

    protected virtual void DoFirstSel()
    {
        // Clearing first makes the next call a real selection change even when firstSelectedEntry
        // is already selected, because the event system ignores reselecting the current object.
        EventSystem.current.SetSelectedGameObject(null);
        OptionsEntryUI entryUI = firstSelectedEntry.GetComponentInParent<OptionsEntryUI>();
        if(entryUI)
        {
            entryUI.NextSelSilent = true;
        }
        EventSystem.current.SetSelectedGameObject(firstSelectedEntry);
        needFirstSel = false;
    }

    protected abstract bool AsValueChange();
    public bool CanExitSubMenu()
    {
        if(!needValidationWhenValueChange) { return true; }
        if (!AsValueChange()) { return true; }
        if (IsApplied) { return true; }
        return false;
    }
    public virtual void TryApplyOptions()
    {
        if (!AsValueChange()) { return; }
        ApplyOptions();
    }
    public virtual void ApplyOptions()
    {
        IsApplied = true;
    }
    public virtual void SaveOptions() { }
}
