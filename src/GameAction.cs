using UnityEngine;

/// <summary>
/// An effect asset that menus, pickups, statuses and level elements run with the object that
/// triggers it.
/// </summary>
public abstract class GameAction : GameData
{
    /// <summary>
    /// True when the loading of this action must also load the assets its fields reference.
    /// </summary>
    public virtual bool ShouldAutoGetMagicAssetsDependencies => false;

    public abstract void Action(MonoBehaviour actionCaller);

    /// <summary>
    /// context is what the caller hands on besides itself (the user of a shop, the data of a
    /// challenge); actions that do not read it run as with the caller alone.
    /// </summary>
    public virtual void Action(MonoBehaviour actionCaller, Object context)
    {
        Action(actionCaller);
    }

    /// <summary>
    /// The controller that a caller belongs to: itself for a controller, the owner for a behaviour,
    /// else null.
    /// </summary>
    protected static MagicCustomController GetController(MonoBehaviour actionCaller)
    {
        if (actionCaller is MagicCustomController controller)
        {
            return controller;
        }
        if (actionCaller is MagicBehavior behavior)
        {
            return behavior.controller;
        }
        return null;
    }
}
