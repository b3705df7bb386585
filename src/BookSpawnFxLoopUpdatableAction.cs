/*
 * Redirects the base spawn-effect parameter lookup to the book attached to the caller's
 * BookHolder, so the parameter is resolved from that book instead of the caller.
 */
using UnityEngine;

public class BookSpawnFxLoopUpdatableAction : SpawnFxLoopUpdatableAction
{
    public override object GetParam(MonoBehaviour actionCaller)
    {
        MagicCustomController controller = null;

        if (actionCaller is MagicBehavior)
        {
            MagicBehavior magicBehavior = actionCaller as MagicBehavior;

            controller = magicBehavior.controller;
        }
        else if (actionCaller is MagicCustomController)
        {
            MagicCustomController _controller = actionCaller as MagicCustomController;

            controller = _controller;
        }

        // Returns null when the caller is neither a MagicBehavior nor a controller, or when its
        // controller has no BookHolder.
        if (controller && controller.TryGetSpecificBehavior<BookHolder>(out BookHolder bookHolder))
        {
            return base.GetParam(bookHolder.AttachedBook);
        }

        return null;
    }
}
