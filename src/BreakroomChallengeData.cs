/*
 * Challenge definition asset: a list of events to listen for, each with a reset flag and
 * completion actions, plus the guid that GetGuid returns; CreateInstance wraps it in a new
 * BreakroomChallenge.
 */
using System.Collections.Generic;
using UnityEngine;
using Magic.Gameplay.GameRunEvents;

public class BreakroomChallengeData : GameData, IDatabaseSaved
{
    [HideInInspector][SerializeField] string guid;

    [System.Serializable]
    public class WorldEventToListen : GameRunEventToListen
    {
        public bool resetOnCheck = false;
        public List<GameAction> completionActions = new();
    }

    public List<WorldEventToListen> eventsToListen = new();

    public BreakroomChallenge CreateInstance()
    {
        return new BreakroomChallenge( this );
    }

    public string GetGuid()
    {
        return guid;
    }
}
