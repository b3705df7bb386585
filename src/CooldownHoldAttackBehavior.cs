/// <summary>
/// Holds the fight component's next attack back for the data's cooldown once the attack ends.
/// </summary>
public class CooldownHoldAttackBehavior : GenericAttackBehavior
{
    public ClassicFightComponent fightComponent;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (fightComponent == null && controller != null)
            fightComponent = controller.transform.GetComponentInChildren<ClassicFightComponent>();
    }

    public override void OnAtkExit(AttackSubBehaviorData data, Flag weapon)
    {
        base.OnAtkExit(data, weapon);
        if (fightComponent && data is CooldownHoldAttackData cooldownData)
            fightComponent.CoodownBeforeNextAttack = cooldownData.cooldownHandle.GetValue(controller);
    }
}
