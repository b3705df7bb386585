/*
 * A quest contract that becomes fulfilled when the game run reaches the time set in its
 * TimerQuestContractData. OnEnable registers a timed callback with GameRunManager, and OnDisable
 * unregisters it while it is still held. When the callback fires, the contract marks itself
 * fulfilled, notifies its end listeners and drops the handle.
 */
using Magic.Gameplay.GameRunEvents;
using System;
using UnityEngine;

[Serializable]
public class TimerQuestContract : QuestContract
{
    [SerializeField]
    private bool isFullfilled;

    /// <summary>
    /// Held only between OnEnable and either the callback or OnDisable; it is not serialized.
    /// </summary>
    [NonSerialized]
    private GameRunManager.TimeAction timeAction;

    public TimerQuestContractData Data
    {
        get
        {
            return base.Data as TimerQuestContractData;
        }
    }

    public override bool IsFullfilled
    {
        get
        {
            return isFullfilled;
        }
    }

    public TimerQuestContract(QuestContractData data) : base (data){}

    #region Abstract implementation
    /// <summary>
    /// The copy keeps the fulfilled flag but not the registered time action.
    /// </summary>
    public override QuestContract Copy()
    {
        return new TimerQuestContract(Data)
        {
            isFullfilled = IsFullfilled
        };
    }

    public override bool IsDataValid()
    {
        return Data is TimerQuestContractData;
    }

    public override void OnEnable()
    {
        base.OnEnable();

        timeAction = GameRunManager.singleton.RegisterTimeAction(OnDesiredTime, Data.time, Data.timeBehavior);
    }

    public override void OnDisable()
    {
        base.OnDisable();

        if(timeAction != null)
        {
            GameRunManager.singleton.UnregisterTimeAction(timeAction);
        }
    }
    #endregion  

    private void OnDesiredTime(float time)
    {
        isFullfilled = true;

        TryDispatchEndListeners();

        // Cleared after firing, so OnDisable skips unregistering an action that has already run.
        timeAction = null;
    }        
}
