/*
 * Quest whose value grows from GameRunManager events. OnEnable subscribes to run-state changes and
 * to the data's listened events, and OnDisable unsubscribes from both. Each valid event adds 1 or
 * the event's value. When a run goes to OPEN or NONE, the value resets if the data asks for it.
 */
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using UnityEngine;


/// <summary>
/// Quest that listen (and dismiss) GameRunEvents received
/// </summary>
[Serializable]
public class EventBasedQuestContract : QuestContract
{
	/// <summary>
	/// The as-cast yields null when the base data is another QuestContractData type, which
	/// IsDataValid reports.
	/// </summary>
	public new EventBasedQuestContractData Data => base.Data as EventBasedQuestContractData;

	public override bool IsFullfilled => Data ? CurrentQuestValue >= Data.LimitNumber : false;

	public EventBasedQuestContract(QuestContractData data) : base(data)
	{
	}

    public override QuestContract Copy()
    {
        // Only progress carries over. The copy has no finish listeners and is not enabled or
        // subscribed.
        return new EventBasedQuestContract(Data) { currentQuestValue = CurrentQuestValue };
    }
    public override bool IsDataValid()
    {
        return base.Data is EventBasedQuestContractData;
    }

    public override void OnEnable()
	{
		base.OnEnable();
		RegisterOnWantedEvents(true);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		RegisterOnWantedEvents(false);
	}

	private void RegisterOnWantedEvents(bool register)
	{
		// The same flag subscribes or unsubscribes both handlers, so OnDisable undoes exactly what
		// OnEnable did.
		SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunManager>.singleton.RegisterOnGameRunState(OnGameRunStateChanged, register);

		if (Data)
		{
			SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunManager>.singleton.RegisterOnGameRunEvents(Data.EventsToListen, OnWantedEventReceived, register);
		}
		else
			MagicDebug.DebugLogError("Could not register on EventBasedQuestContract because Data is null !" + UnityEngine.StackTraceUtility.ExtractStackTrace());
	}
    private void OnGameRunStateChanged(GameRunManager.EGameRunState oldState, GameRunManager.EGameRunState newState)
    {
        if (newState == GameRunManager.EGameRunState.OPEN || newState == GameRunManager.EGameRunState.NONE)
        {
			if (Data && Data.ResetOnNewRun)
                currentQuestValue = 0;
        }
    }

	private void OnWantedEventReceived(GameRunEvent evt)
	{
		if (Data.IsEventValid(evt))
		{
            
            // Increase QuestValue
            IncreaseQuestValue(Data.CountNbEvent ? 1 : evt.value);
		}
	}
}
