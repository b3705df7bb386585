/*
 * Adds a fixed amount of mana to the caller's controller or to the first spawned player's
 * controller, through that controller's ManaManager, and formats the amount as signed text for
 * display.
 */
using UnityEngine;

/// Action that add mana to the DA player
public class AddManaGameAction : GameAction, IGameActionWithValue
{
    public enum ETarget
    {
        SELF,
        FIRST_PLAYER
    }

    /// The target of the action
    public ETarget target;

    /// The amount of mana to add
    public float manaToAdd = 5;

    public override void Action(MonoBehaviour actionCaller)
    {
        if (target == ETarget.SELF)
        {
            // With SELF, a caller that is neither a MagicBehavior nor a MagicCustomController gets
            // no mana and no error is logged.
            if (actionCaller is MagicBehavior)
            {
                MagicBehavior magicB = actionCaller as MagicBehavior;

                AddMana(magicB.controller);
            }
            else if (actionCaller is MagicCustomController)
            {
                AddMana(actionCaller as MagicCustomController);
            }
        }
        else if (target == ETarget.FIRST_PLAYER)
        {
            // FIRST_PLAYER reads the controller of the first spawned player through its
            // MagicBehavior, whatever the caller is.
            AddMana((PlayerSpawner.GetFirstPlayer() as MagicBehavior)?.controller);
        }
    }

    private void AddMana(MagicCustomController controller)
    {
        if(controller.TryGetSpecificBehavior<ManaManager>(out ManaManager manager))
        {
            manager.AddMana(manaToAdd);
        }
        else
        {
            Magic.Helpers.MagicDebug.DebugLogError("Can't add mana if there is no ManaManager on target !", controller);
        }
    }

    public string GetValueAsString()
    {
        // Example: 5 gives "+5", -3 gives "-3" and 0 gives "0"; F0 shows the value with no
        // decimals.
        return $"{(manaToAdd > 0 ? "+" : "")}{manaToAdd:F0}";
    }
}
