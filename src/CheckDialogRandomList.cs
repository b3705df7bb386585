/*
 * Checks dialog random-list entries against the dialog manager's record of which dialogs have been
 * read.
 */
using System.Collections.Generic;
using Magic.Gameplay.GameRunEvents;
using UnityEngine;

[System.Serializable]
public class CheckDialogRandomList : CheckRandomList<DialogData>
{
    #region Overrides of CheckRandomList<DialogData>

    public override bool IsElementValid(DialogData randomListElement)
    {
        return SingletonNoEdit<DialogManager>.singleton.IsDialogRead(randomListElement);
    }

    /// <summary>
    /// Entries that are not DialogData are skipped and an empty list counts as valid, but a single
    /// unread dialog returns false.
    /// </summary>
    public override bool AllElementsAreValid(List<ScriptableObject> allDialogs)
    {
        foreach (ScriptableObject dialogData in allDialogs)
        {
            if (dialogData is DialogData dialog && !IsElementValid(dialog))
                return false;
        }

        return true;
    }

    #endregion
}
