/*
 * Passes a dialog-selected event only when its selected dialog satisfies checkDialog; any other
 * event type is rejected before the check runs.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class DialogSelectedGameRunEventFilterData : GameRunEventFilterData
{
    public CheckDialog checkDialog = new CheckDialog();

    protected override Type EventType => typeof(DialogSelectedGameRunEvent);

    public override bool IsEventValid(GameRunEvent evt)
    {
        DialogSelectedGameRunEvent dialogSelectedFilterData = evt as DialogSelectedGameRunEvent;
        if (dialogSelectedFilterData == null) return false;

        return checkDialog.IsValid(dialogSelectedFilterData.dialogSelected);
    }

}
