/// <summary>
/// Data of a behaviour that acts once per attack, when the attack reaches startTime.
/// </summary>
public abstract class OneTimeAttackSubBehaviorData : AttackSubBehaviorData
{
}
