/*
 * Matches dialog-read events. The read dialog must pass both the dialog check and the random-list
 * check, and at least one speaker must pass the character check.
 */
using Magic.Gameplay.GameRunEvents;
using System;
using System.Collections.Generic;

public class DialogReadGameRunEventFilterData : GameRunEventFilterData
{
    public CheckDialog checkDialog = new CheckDialog();
    public CheckDialogRandomList checkDialogRandomList = new CheckDialogRandomList();
    public CheckCharacterDialog checkCharacterDialog = new CheckCharacterDialog();

    protected override Type EventType => typeof(DialogReadGameRunEvent);

    /// <summary>
    /// Returns true on the first speaker the character check accepts; an empty speaker list yields
    /// false, so an event with no speakers never passes IsEventValid.
    /// </summary>
    public bool CheckSpeakers(List<CharacterDialogData> speakers)
    {
        foreach (CharacterDialogData speaker in speakers)
        {
            if (checkCharacterDialog.IsValid(speaker))
                return true;
        }
        return false;
    }

    public override bool IsEventValid(GameRunEvent evt)
    {
        DialogReadGameRunEvent dialogReadFilterData = evt as DialogReadGameRunEvent;
        if (dialogReadFilterData == null) return false;

        return checkDialog.IsValid(dialogReadFilterData.dialogRead) && CheckSpeakers(dialogReadFilterData.speakers) && checkDialogRandomList.IsValid(dialogReadFilterData.dialogRead);
    }

}
