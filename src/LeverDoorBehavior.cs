/// <summary>
/// Door that adds nothing to BaseDoor; Start only calls the base.
/// </summary>
public class LeverDoorBehavior : BaseDoor
{
    // ------------------------------------------

    public override void Start()
    {
        base.Start();
    }
}
