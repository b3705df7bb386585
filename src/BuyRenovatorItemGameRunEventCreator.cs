/*
 * Builds a BuyRenovatorItemGameRunEvent from the RenovatorManager singleton's current selection,
 * ignoring the caller and the giver.
 */
using Magic.Gameplay.GameRunEvents;

public class BuyRenovatorItemGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent( int eventValue, UnityEngine.MonoBehaviour actionCaller, UnityEngine.MonoBehaviour giver )
    {
        return new BuyRenovatorItemGameRunEvent( eventValue, SingletonNoEdit<RenovatorManager>.singleton.GetSelectedContractData() );
    }
}
