/// <summary>
/// Subclass of EnemyShootTargetManager that declares no members of its own.
/// </summary>
public class DAEnemyShootTargetManager : EnemyShootTargetManager
{
    
}
