/// <summary>
/// Names the input code DA_InputType.AnimaHold as UseAnima for callers.
/// </summary>
public static class InputKeyCode
{
    public const int UseAnima = DA_InputType.AnimaHold;
}
