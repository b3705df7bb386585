/*
 * Runtime state of one challenge defined by a BreakroomChallengeData, with one receipt counter per
 * listened event, kept in the same order as data.eventsToListen. Start and Stop subscribe and
 * unsubscribe OnEventReceived through GameRunManager, and each concerned, valid event bumps its
 * counter. CheckAndReset then runs the completion actions of each satisfied entry and clears the
 * counters flagged resetOnCheck. When saving, the data reference is stored as a database ID, and
 * it is resolved back after load.
 */
using System.Collections.Generic;
using UnityEngine;
using Magic.Gameplay.GameRunEvents;

[System.Serializable]
public class BreakroomChallenge : ISaveCallbackReceiver
{
    [System.NonSerialized] public BreakroomChallengeData data;
    [SerializeField] string save_data;

    public List<int> nbEventsReceived = new();

    /// <summary>
    /// Counters start at 0, one per eventsToListen entry, so an index in nbEventsReceived matches
    /// the same index in data.eventsToListen.
    /// </summary>
    public BreakroomChallenge( BreakroomChallengeData data )
    {
        this.data = data;
        for ( int iEvent = 0; iEvent < data.eventsToListen.Count; iEvent++ )
        {
            nbEventsReceived.Add( 0 );
        }
    }

    public void Start()
    {
        RegisterEvents( true );
    }

    public void Stop()
    {
        RegisterEvents( false );
    }

    public void CheckAndReset()
    {
        for ( int iEvent = 0; iEvent < data.eventsToListen.Count; iEvent++ )
        {
            // An entry is satisfied when it must not be received and its count is still 0, or when
            // it must be received and its count is at least 1. For example, shouldReceiveEvent
            // true with 2 receipts runs the actions, while false with 1 receipt does not.
            if ( ( !data.eventsToListen[iEvent].shouldReceiveEvent && nbEventsReceived[iEvent] == 0 ) ||
                ( data.eventsToListen[iEvent].shouldReceiveEvent && nbEventsReceived[iEvent] > 0 ) )
            {
                data.eventsToListen[iEvent].completionActions.Execute( GameRunManager.singleton, data );
            }

            if ( data.eventsToListen[iEvent].resetOnCheck )
            {
                nbEventsReceived[iEvent] = 0;
            }
        }

    }

    public void RegisterEvents( bool register )
    {
        GameRunManager.singleton.RegisterOnGameRunEvents<BreakroomChallengeData.WorldEventToListen>( data.eventsToListen, OnEventReceived, register );
    }

    void OnEventReceived( GameRunEvent evt )
    {
        for ( int iEvent = 0; iEvent < data.eventsToListen.Count; iEvent++ )
        {
            if ( data.eventsToListen[iEvent].IsConcerned( evt ) && data.eventsToListen[iEvent].IsValid( evt, data ) )
            {
                // One event can match several entries, and each matching entry is counted
                // separately.
                nbEventsReceived[iEvent]++;
            }
        }
    }

    public void OnBeforeSave()
    {
        save_data = ScriptableSaveDatabase.Instance.GetSavableIDFromScriptable( typeof( BreakroomChallengeData ), data );
    }

    public void OnAfterLoad()
    {
        data = (BreakroomChallengeData) ScriptableSaveDatabase.Instance.GetScriptableReferenceFromSavableID( typeof( BreakroomChallengeData ), save_data );
    }
}
