using System;
using UnityEngine;

/// <summary>
/// The saved state of a dialog for the current save; subclasses keep what they need.
/// </summary>
[Serializable]
public abstract class DialogInstance
{
    [SerializeField]
    private DialogData data;

    public DialogData Data => data;

    protected DialogInstance(DialogData data)
    {
        this.data = data;
    }

    public virtual void OnBeforeSave()
    {
    }

    public virtual void OnAfterLoad()
    {
    }
}
