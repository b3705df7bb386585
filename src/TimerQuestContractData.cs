/*
 * Holds the time and time behavior for a timer quest and creates the TimerQuestContract instances
 * that read them.
 */
using Magic.Gameplay.GameRunEvents;
using UnityEngine;

public class TimerQuestContractData : QuestContractData
{
    public GameRunManager.TimeAction.EBehavior timeBehavior;

    public float time = 5;

    #region Abstract implementation
    public override QuestContract CreateInstance()
    {
        return new TimerQuestContract(this);
    }
    #endregion
}
