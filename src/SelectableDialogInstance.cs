using System;
using UnityEngine;

/// <summary>
/// Whether a selectable dialog has been read and how many more run ends it stays out.
/// </summary>
[Serializable]
public class SelectableDialogInstance : DialogInstance
{
    [SerializeField]
    private bool isDialogRead;

    /// <summary>
    /// 0: possible; n: out for n more run ends; -1: out for good.
    /// </summary>
    [SerializeField]
    protected int nbRunDisable;

    public new SelectableDialogData Data => base.Data as SelectableDialogData;

    public bool IsDialogRead => isDialogRead;

    public SelectableDialogInstance(DialogData data) : base(data)
    {
    }

    public virtual bool CanSelectDialog()
    {
        if (Data == null || nbRunDisable != 0)
            return false;

        return Data.disablingDialogByFlag == null || !Data.disablingDialogByFlag.HasDisablingFlagValid();
    }

    public virtual void OnDialogRead()
    {
        isDialogRead = true;
        nbRunDisable = Data != null ? Data.nbRunDisableAfterRead : -1;
    }

    public virtual void OnDialogSelected()
    {
    }

    public virtual void OnRunEnd()
    {
        if (nbRunDisable > 0)
            nbRunDisable--;
    }

    /// <summary>
    /// Called when the dialog manager takes the instance for the current save.
    /// </summary>
    public virtual void Start()
    {
    }

    /// <summary>
    /// Called when the dialog manager lets the instance go.
    /// </summary>
    public virtual void Stop()
    {
    }
}
