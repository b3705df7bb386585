/*
 * Builds a BuyContractGameRunEvent from the contract selected in the ContractorUI that fired the
 * action; any other caller, null included, logs an error and yields null.
 */
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;

public class BuyContractGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent( int eventValue, UnityEngine.MonoBehaviour actionCaller, UnityEngine.MonoBehaviour giver )
    {
        var ui = actionCaller as ContractorUI;
        if ( ui != null )
        {
            return new BuyContractGameRunEvent( eventValue, ui.GetSelectedContractData() );
        }
        else
        {
            MagicDebug.DebugLogError( "GameAction not thrown from Contractor UI, cannot create game event" );
        }
        return null;
    }
}
