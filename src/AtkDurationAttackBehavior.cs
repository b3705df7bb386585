/// <summary>
/// When an attack starts, adds the data's duration to an attack-duration offset. If a
/// PlayerMeleeFightComponent is linked, the offset goes on that attack's own data; otherwise it
/// goes on the ClassicFightComponent's offset. Either component is found in the controller's
/// children when it is not assigned.
/// </summary>
public class AtkDurationAttackBehavior : GenericAttackBehavior {
    public ClassicFightComponent c_FightComp;
    public PlayerMeleeFightComponent ps_FightComp;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (ps_FightComp == null) { ps_FightComp = controller.transform.GetComponentInChildren<PlayerMeleeFightComponent>(); }
        if (c_FightComp == null) { c_FightComp = controller.transform.GetComponentInChildren<ClassicFightComponent>(); }
    }

    public override void OnAtkStart(AttackSubBehaviorData data, Attack atk)
    {
        base.OnAtkStart(data, atk);
        AtkDurationAttackData dat = data as AtkDurationAttackData;
        if (ps_FightComp)
        {
            ps_FightComp.GetAtkGFromAtk(atk).data.atkDurationOffset += dat.duration;
        }
        else if (c_FightComp)
        {
            c_FightComp.AtkDurationOffset += dat.duration;
        }
    }
}
