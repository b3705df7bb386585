/*
 * A corner-trigger movement handler that refuses corner patterns and one-way passes while its
 * fight component is attacking, and also refuses corner patterns while the "StickOnWall" state is
 * active. When no fight component is assigned, it is found among the controller's children.
 */
using UnityEngine;

public class DACornerTriggerPatternHandler : CornerTriggerMovementCurveHandler
{
    #region Public Fields

    public ComplexFightComponent fightComponent;

    #endregion



    #region Protected Methods

    protected override bool CanStartPatterCornerTrigger()
    {
        return !statemachine.IsStateActive("StickOnWall") && !fightComponent.IsInAtk;
    }

    public override bool CanStartPassOneWay(Vector2 targetPosition, bool playerDir = true)
    {
        if (fightComponent.IsInAtk)
            return false;

        return base.CanStartPassOneWay(targetPosition, playerDir);
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        // The lookup runs only when nothing is assigned, so a component set in the inspector is
        // kept; it runs after the base has linked its own dependencies.
        if (fightComponent == null)
        {
            fightComponent = controller.GetComponentInChildren<ComplexFightComponent>();
        }
    }

    #endregion
}
