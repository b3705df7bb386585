/*
 * Dialog text whose advance input may come from any Rewired player, while scrolling reads only the
 * first player's dialog scroll axis.
 */
using Magic.UI;
using Rewired;
using UnityEngine;

public class DADialogTextUI : DialogTextUI
{
    [GameplayInputName]
    public int nextDialogActionIndex = 0;

    int inputNeededRewired;

    protected override void Awake()
    {
        base.Awake();
        // Converted once here, so later changes to nextDialogActionIndex have no effect.
        inputNeededRewired = InputHandlerHelper.InputTypeToRewiredActionID(nextDialogActionIndex);
    }

    public override bool PlayerPressToNextDialog()
    {
        for (int i = 0; i < ReInput.players.playerCount; ++i)
        {
            if (ReInput.players.Players[i].GetButtonDown(inputNeededRewired))
                return true;
        }

        return false;
    }
    
    public override float PlayerPressScrollButton()
    {
        return ReInput.players.Players[0].GetAxis((int)InputHandler.InputTypeEnum.DialogScroll);
    }
}
