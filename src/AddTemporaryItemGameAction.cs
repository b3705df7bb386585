/*
 * Gives a TemporaryItemData to a TemporaryItemHolder found on the caller or on the first player's
 * controller. GetTemporaryItemHolder resolves the holder, and Action logs an error and stops when
 * it returns null.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// Define action to AddTemporaryItem
public class AddTemporaryItemGameAction : GameAction
{
    public enum ETarget
    {
        SELF,
        PLAYER
    }

    public ETarget target;
    public TemporaryItemData temporaryItem;

    public override void Action(MonoBehaviour actionCaller)
    {
        TemporaryItemHolder temporaryItemHolder = GetTemporaryItemHolder(actionCaller);

        if (temporaryItemHolder == null)
        {
            Magic.Helpers.MagicDebug.DebugLogError($"There is no TemporaryItemHolder on wanted target !", this);
            return;
        }

        temporaryItemHolder.AddTemporaryItem(temporaryItem);
    }

    /// <summary>
    /// Returns null when no holder is found; Action relies on that null to log the error and skip
    /// adding the item.
    /// </summary>
    public TemporaryItemHolder GetTemporaryItemHolder(MonoBehaviour actionCaller)
    {
        TemporaryItemHolder temporaryItemHolder = null;

        if (target == ETarget.SELF)
        {
            // SELF tries three cases in order: the caller is itself the holder, the caller is a
            // MagicBehavior whose controller has one, or the caller is a controller that has one.
            if (actionCaller is TemporaryItemHolder)
            {
                TemporaryItemHolder _temporaryItemHolder = actionCaller as TemporaryItemHolder;

                temporaryItemHolder = _temporaryItemHolder;
            }
            else if (actionCaller is MagicBehavior)
            {
                MagicBehavior magicB = actionCaller as MagicBehavior;

                magicB.controller.TryGetSpecificBehavior<TemporaryItemHolder>(out temporaryItemHolder);
            }
            else if (actionCaller is MagicCustomController)
            {
                (actionCaller as MagicCustomController).TryGetSpecificBehavior(out temporaryItemHolder);
            }
        }
        else if (target == ETarget.PLAYER)
        {
            (PlayerSpawner.GetFirstPlayer() as MagicBehavior)?.controller.TryGetSpecificBehavior<TemporaryItemHolder>(out temporaryItemHolder);
        }

        // Stays null when nothing matched, including for a caller of any other type.
        return temporaryItemHolder;
    }
}
