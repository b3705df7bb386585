/// <summary>
/// Data with ID 274 for AutoFlipAttackBehaviour; it adds no fields.
/// </summary>
public class AutoFlipAttackBehaviourData : OneTimeAttackSubBehaviorData{
    public override int uniqueID { get { return 274; } }
    public override System.Type neededBehavior { get { return typeof(AutoFlipAttackBehaviour); } }
}
