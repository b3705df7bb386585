using Magic.UI;
using Rewired;
using UnityEngine;

/// <summary>
/// PopUpUIModule. Pop up UI Module (the same as UIModule) with an extra event and value, to be closed only by the player
/// </summary>
public class PopUpUIModule : UIModule
{
    #region Inspector Value

    [GameplayInputName]
    public int validateInputNeeded; //variable use to set the input needed to validate the operation

    #endregion

    int inputNeededRewired; //variable use to store the value from the input

    /// <summary>
    /// The input is converted to a Rewired action once here, so changing validateInputNeeded after
    /// Awake has no effect.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        inputNeededRewired = InputHandlerHelper.InputTypeToRewiredActionID(validateInputNeeded);
    }

    /// <summary>
    /// Any Rewired player can close the pop-up, and only while it is displayed.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.Players[i].GetButtonDown(inputNeededRewired) && IsDisplay)
            {
                //if the input is Down and the PopUpBar is displayed then we hide the UI
                HideUI(false);

                // Stops after the first press so the pop-up isn't hidden twice in one frame.
                return; //leave the for
            }
        }
    }
}
