/// <summary>
/// Makes a projectile wear down the stun shield of what it hits by stunAmount.
/// </summary>
public class StunOnProjectile : MagicBehavior
{
    public float stunAmount;
}
