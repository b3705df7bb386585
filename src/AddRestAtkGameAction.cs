/*
 * Raises the gauge of a RestingWeaponBehavior by a set amount, either at once or after a delay,
 * and can require the caller's health ratio to be at or below a threshold. The gauge is taken from
 * the caller's controller, or from the first player's controller when the caller's has none. The
 * health condition is always checked on the caller's own controller, not on the one whose gauge is
 * raised.
 */
using Magic.Helpers;
using UnityEngine;


/// Action that AddRestAtk to the DA player
public class AddRestAtkGameAction : GameAction, IGameActionWithValue
{
    public enum ConditionRestAtk
    {
        None,
        MaxHpInferiorToThreshold,
    }

    /// The increase rest value
    public float increaseRestValue = 5;

    public float delay;

    public ConditionRestAtk condition = ConditionRestAtk.None;

    [Range(0, 1)] public float thresholdRatio = 0.2f;

    public override void Action(MonoBehaviour actionCaller)
    {
        // Only a delay of exactly 0 runs at once; any other value is handed to
        // MagicUtility.RunAfter.
        if (delay == 0)
        {
            EffectiveAction(actionCaller);
        }
        else
        {
            MagicUtility.RunAfter(() =>
            {
                EffectiveAction(actionCaller);
            }, delay);
        }

    }

    private void EffectiveAction(MonoBehaviour actionCaller)
    {
        // Callers that are not a MagicBehavior are ignored, with no error logged.
        if (actionCaller is MagicBehavior magicB)
        {
            RestingWeaponBehavior res = null;

            magicB.controller.TryGetSpecificBehavior<RestingWeaponBehavior>(out res);

            if(res == null)
            {
                (PlayerSpawner.GetFirstPlayer() as MagicBehavior)?.controller.TryGetSpecificBehavior<RestingWeaponBehavior>(out res);
            }

            if (res != null)
            {
                if (AllConditionAreValid(magicB.controller))
                {
                    res.IncreaseJauge(increaseRestValue);
                }
            }
            else
            {
                Magic.Helpers.MagicDebug.DebugLogError("Can't fill frenzy gauge with no RestingWeaponBehavior !");
            }
        }
    }

    private bool AllConditionAreValid(MagicCustomController controller)
    {
        switch (condition)
        {
            case ConditionRestAtk.None:
                return true;

            case ConditionRestAtk.MaxHpInferiorToThreshold:

                if (controller.TryGetSpecificBehavior<ClassicHealthManager>(out ClassicHealthManager manager))
                {
                    // Example: with thresholdRatio 0.2, a LifeRatio of 0.2 passes and 0.25 fails;
                    // a controller without a ClassicHealthManager fails the condition.
                    return manager.LifeRatio <= thresholdRatio;
                }
                return false;
        }

        // Reached only for condition values not handled by the switch, which then count as valid.
        return true;
    }

    public string GetValueAsString()
    {
        return $"{increaseRestValue:F0}";
    }

}
