/// <summary>
/// The input values of a character that the input handler read this frame.
/// </summary>
public abstract class GenericInputData
{
    public abstract float Horizontal { get; set; }
    public abstract float Vertical { get; set; }
}
