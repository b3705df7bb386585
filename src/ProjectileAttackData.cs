using System;
using Magic.Packages.MagicLoading.Runtime.Loading;

/// <summary>
/// The projectiles an attack shoots: nbShots volleys, timeBetweenShots apart from startTime, each
/// of nbProjectilesPerShot projectiles fanned evenly over spreadAngle degrees.
/// </summary>
public class ProjectileAttackData : AttackSubBehaviorData
{
    public override int uniqueID { get { return 2; } }
    public override Type neededBehavior { get { return typeof(BasicShootTargetManager); } }

    public MagicAsset projectile;
    public int nbShots = 1;
    public float timeBetweenShots = 0.1f;
    public int nbProjectilesPerShot = 1;
    public float spreadAngle;
}
