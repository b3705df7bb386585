/*
 * Passes any event when the permanent-upgrades manager's current level equals the configured
 * level. The event's type and contents are never read, and the singleton is queried on each call.
 */
using System;

public class LevelUpGameRunEventFilterData : Magic.Gameplay.GameRunEvents.GameRunEventFilterData
{
    public int level;

    protected override Type EventType
    {
        get
        {
            return typeof(LevelUpGameRunEvent);
        }
    }

    public override bool IsEventValid(Magic.Gameplay.GameRunEvents.GameRunEvent evt)
    {
        PermanentUpgradesManager manager = SingletonMagic<PermanentUpgradesManager>.singleton;
        if (manager.GetCurrentLevel() == level)
        {
            return true;
        }

        return false;
    }
}
