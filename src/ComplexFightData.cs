/// <summary>
/// Flag-selectable data holding the vertical-axis threshold for up attacks, 0.85 by default.
/// </summary>
public class ComplexFightData : GameData
{
    public float minYToUpAttack = 0.85f;
}
