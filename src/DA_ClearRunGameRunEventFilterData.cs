/*
 * Decides whether a clear-run event matches the configured conditions. Its difficulty index and
 * timer must pass their value checks, and the success and easy-mode flags must match when those
 * checks are enabled. All four checks are joined by short-circuit AND, so evaluation stops at the
 * first one that fails.
 */
using Magic.Gameplay.GameRunEvents;
using System;
using UnityEngine;

public class DA_ClearRunGameRunEventFilterData : GameRunEventFilterData
{
    public IntValueCheckList difficultyIndexCheck = new IntValueCheckList();
    public FloatValueCheckList timerRunCheck = new FloatValueCheckList();
    public bool checkRunSuccess;
    public bool shouldSucceedRun = true;
    public bool checkEasyMode;
    public bool shouldBeEasyMode = true;

    protected override Type EventType => typeof(DA_ClearRunGameRunEvent);

    public override bool IsEventValid(GameRunEvent evt)
    {
        DA_ClearRunGameRunEvent daClearRunEvt = evt as DA_ClearRunGameRunEvent;
        if (daClearRunEvt == null) return false;

        return difficultyIndexCheck.IsValid(daClearRunEvt.difficulty) && timerRunCheck.IsValid(daClearRunEvt.timer) 
            && CheckRunSuccess(daClearRunEvt) && CheckEasyMode(daClearRunEvt);
    }

    private bool CheckRunSuccess(DA_ClearRunGameRunEvent daClearRunEvt)
    {
        // While checkRunSuccess is off this stays true, so the run's outcome is ignored; e.g. with
        // the check on, shouldSucceedRun false and a failed run, the result is true.
        bool shouldStop = true;
        if (checkRunSuccess)
        {
            shouldStop = shouldSucceedRun ? daClearRunEvt.succeed : !daClearRunEvt.succeed;
        }
        return shouldStop;
    }

    private bool CheckEasyMode(DA_ClearRunGameRunEvent clearRunEvt)
    {
        // Stays true when the easy-mode check is disabled.
        bool toReturn = true;
        if (checkEasyMode)
        {
            toReturn = shouldBeEasyMode ? clearRunEvt.easyMode : !clearRunEvt.easyMode;
        }
        return toReturn;
    }
}
