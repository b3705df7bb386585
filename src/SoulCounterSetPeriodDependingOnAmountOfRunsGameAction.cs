using Magic.Gameplay;
using UnityEngine;

/// <summary>
/// Picks boost or base period bounds from the total run count. The threshold is inclusive.
/// </summary>
public class SoulCounterSetPeriodDependingOnAmountOfRunsGameAction : GameAction
{
    public int runAmountBeforeBoost;
    
    public int base_MinPeriod;
    public int base_MaxPeriod;

    public int boost_MinPeriod;
    public int boost_MaxPeriod;
    
    public override void Action(MonoBehaviour actionCaller)
    {
        if (PersistentGameData.instance.allData.runCount >= runAmountBeforeBoost)
        {
            // si on a le boost, on applique les valeurs de boost
            SoulCounterManager.singleton.ChangePeriodBounds(boost_MinPeriod, boost_MaxPeriod);
        }
        else
        {
            // sinon on applique les valeurs de base
            SoulCounterManager.singleton.ChangePeriodBounds(base_MinPeriod, base_MaxPeriod);
        }
    }
    
}
