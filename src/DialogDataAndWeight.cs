/*
 * Pairs a DialogData with the weight of ObjectAndWeight, copies it along with the base fields, and
 * hands the dialog to asset gathering.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A random list entry that gives a dialog.
/// </summary>
[Serializable]
public class DialogDataAndWeight : ObjectAndWeight
{
    public DialogData item;

    public DialogDataAndWeight()
    {
    }

    public DialogDataAndWeight(ObjectAndWeight toCopy) : base(toCopy)
    {
        // Copying from another kind of ObjectAndWeight leaves item null.
        item = (toCopy as DialogDataAndWeight)?.item;
    }

    public override string EditorDescription => item != null ? item.name : "<None>";

    public override void FillAllAssetsAsScriptable(ref List<ScriptableObject> allGameData)
    {
        // Nothing is added when no dialog is set.
        if (item != null)
            allGameData.Add(item);
    }
}
