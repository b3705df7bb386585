/// <summary>
/// Sub-behavior data with ID 4 for AtkDurationAttackBehavior; its duration defaults to 0.25.
/// </summary>
public class AtkDurationAttackData : AttackSubBehaviorData
{
    public override int uniqueID { get { return 4; } }
    public override System.Type neededBehavior { get { return typeof(AtkDurationAttackBehavior); } }
    public float duration = 0.25f;
}
