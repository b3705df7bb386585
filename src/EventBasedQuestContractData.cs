/*
 * Data for an event-driven quest. It lists the GameRunEvents to listen for, whether to count
 * events or sum their values, and whether progress resets on a new run.
 */
using Magic.Gameplay.GameRunEvents;
using System.Collections.Generic;
using UnityEngine;


public class EventBasedQuestContractData : QuestContractData
{
	[SerializeField]
	private bool countNbEvents = true;
    [SerializeField]
    private List<GameRunEventToListen> listenedEvents = new List<GameRunEventToListen>();
    [SerializeField]
    private bool resetOnNewRun = false;

    public List<GameRunEventToListen> EventsToListen => listenedEvents;
    public bool CountNbEvent => countNbEvents;
    public bool ResetOnNewRun => resetOnNewRun;

	public override QuestContract CreateInstance()
	{
		return new EventBasedQuestContract(this);
	}

	/// <summary>
	/// Is received event valid ?
	/// </summary>
	public bool IsEventValid(GameRunEvent evt)
	{
		// The first listened entry that is concerned with the event decides, and later entries are
		// not consulted. No match returns false.
		foreach (var item in listenedEvents)
		{
			if (item.IsConcerned(evt))
			{
				return item.IsValid(evt, this);
			}
		}

		return false;
	}
}
