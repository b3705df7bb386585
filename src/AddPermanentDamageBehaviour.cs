/// <summary>
/// Gives the controller's hits permanent damage, in life points (see PermanentDamageGameAction).
/// </summary>
public class AddPermanentDamageBehaviour : MagicBehavior
{
    public HandleFloat permanentDamageHandle = new HandleFloat(0f, "PermanentDamage", typeof(AddPermanentDamageBehaviour));

    public float PermanentDamageFromAtk => permanentDamageHandle.GetValue(controller);
}
