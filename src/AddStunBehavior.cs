/// <summary>
/// Makes the controller's hits wear down the stun shield of what they hit by stunDamage.
/// </summary>
public class AddStunBehavior : MagicBehavior
{
    public float stunDamage;
}
