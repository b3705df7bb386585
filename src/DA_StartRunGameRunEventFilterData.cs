/*
 * Matches start-run events on their difficulty index and, optionally, on easy mode; both
 * conditions must pass.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class DA_StartRunGameRunEventFilterData : GameRunEventFilterData
{
    public IntValueCheckList difficultyIndexCheck = new IntValueCheckList();
    public bool checkEasyMode;
    /// <summary>
    /// Defaults to false, unlike the clear-run filter, so turning on checkEasyMode without setting
    /// this accepts only runs that are not in easy mode.
    /// </summary>
    public bool shouldBeEasyMode;

    protected override Type EventType => typeof(DA_StartRunGameRunEvent);

    public override bool IsEventValid(GameRunEvent evt)
    {
        DA_StartRunGameRunEvent daStartRunEvt = evt as DA_StartRunGameRunEvent;
        if (daStartRunEvt == null) return false;

        return difficultyIndexCheck.IsValid(daStartRunEvt.difficulty) && CheckEasyMode(daStartRunEvt);
    }

    private bool CheckEasyMode(DA_StartRunGameRunEvent startRunEvt)
    {
        // Stays true when the easy-mode check is disabled.
        bool toReturn = true;
        if (checkEasyMode)
        {
            toReturn = shouldBeEasyMode ? startRunEvt.easyMode : !startRunEvt.easyMode;
        }
        return toReturn;
    }
}
