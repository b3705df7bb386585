/*
 * Game action that records in persistent game data that the time boss has been beaten.
 */
using Magic.Helpers;
using System;

public class BeatTimeBossGameAction : GameAction
{
    public override void Action(UnityEngine.MonoBehaviour actionCaller)
    {
        PersistentGameData.instance.allData.hasBeattenTimeBoss = true;
    }
}
