/// <summary>
/// Exposes DA_InputType.Validate as a compile-time constant.
/// </summary>
public static class DAInputTypes
{
    public const int Validate = DA_InputType.Validate;
}
