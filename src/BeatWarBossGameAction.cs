/// <summary>
/// Game action that records in persistent game data that the war boss has been beaten.
/// </summary>
public class BeatWarBossGameAction : GameAction
{
    public override void Action(UnityEngine.MonoBehaviour actionCaller)
    {
        PersistentGameData.instance.allData.hasBeattenWarBoss = true;
    }
}
