/*
 * Instant effect that runs one of two action lists on the player controller, with null as the
 * second argument: onStart picks onStartEffectsActions, otherwise inGameEffectsActions.
 */
using System.Collections.Generic;

public class GameActionInstantEffectData : InstantEffectData
{
    public override void Apply( MagicCustomController playerController, bool onStart )
    {
        if ( onStart )
        {
            onStartEffectsActions?.Execute(playerController, null);
        }
        else
        {
            inGameEffectsActions?.Execute(playerController, null);
        }
    }

    public List<GameAction> onStartEffectsActions = new();
    public List<GameAction> inGameEffectsActions = new();
}
