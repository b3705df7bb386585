/// <summary>
/// The health manager of a controller that can be given back its whole life, permanent damage
/// included.
/// </summary>
public class GenericControllerHealthManager : ClassicHealthManager
{
    public void ResetLife()
    {
        CurrentPermanentDamage = 1f;
        TemporaryHealth = null;
        InitLife();
    }
}
