/*
 * Filters collect-pickable run events. An event passes only when it is a
 * CollectPickableGameRunEvent and its pickable data satisfies the configured GUID check.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class CollectPickableGameRunEventFilterData : GameRunEventFilterData
{
    public CheckGUIDGameData possiblesPickablesData = new CheckGUIDGameData();

    protected override Type EventType
    {
        get
        {
            return typeof(CollectPickableGameRunEvent);
        }
    }

    public override bool IsEventValid(GameRunEvent evt)
    {
        CollectPickableGameRunEvent collectPickableEvt = evt as CollectPickableGameRunEvent;
        // Any other event type is rejected before the GUID check runs.
        if (collectPickableEvt == null) return false;

        return possiblesPickablesData.IsValid(collectPickableEvt.pickableData);
    }

}
