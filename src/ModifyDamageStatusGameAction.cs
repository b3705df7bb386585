/*
 * Base action that, when run from a status manager, asks the subclass for a flat damage increase
 * and a ratio increase. It adds them to the controller's fight component and then tells the
 * calling status that its values changed. A caller that is not a StatusBehavior, or a controller
 * without a ComplexFightComponent, only logs an error.
 */
using UnityEngine;

using Magic.Helpers;

public abstract class ModifyDamageStatusGameAction : GameAction
{
    public override void Action (MonoBehaviour actionCaller)
    {
        if(actionCaller is StatusBehavior statusManager)
        {
            ModifyStatusDamage(statusManager);
        }
        else
        {
            MagicDebug.DebugLogError("Can't execute action from a non status behavior !", this);
        }
    }
    private void ModifyStatusDamage (StatusBehavior statusManager)
    {
        float increaseDamage = 0;
        float increaseRatio = 0;
        ComplexFightComponent fight = null;
        statusManager.controller.TryGetSpecificBehavior(out fight);

        if (fight == null)
        {
            MagicDebug.DebugLogError("No fight component on status manage !", statusManager);
            return;
        }

        UpdateDamageAndRatio(statusManager, ref increaseDamage, ref increaseRatio);

        // When both increases stay at zero, the status is not told that anything changed.
        if(increaseDamage == 0 && increaseRatio == 0)
        {
            return;
        }

        fight.TemporaryAdditionalDamage += increaseDamage;
        fight.TemporaryDamageMultiplicator += increaseRatio;
        statusManager.LastCallingStatus.GameActionChangedValues();
    }

    public abstract void UpdateDamageAndRatio (StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio);
}
