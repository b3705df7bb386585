/// <summary>
/// A flying movement: NormalMovement drives both axes.
/// </summary>
public class FlyControllerMovement : BaseControllerMovement
{
    protected override bool UsesVerticalInput => true;
}
