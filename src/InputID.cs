/// <summary>The input types (DA_InputType) of the shoulder buttons.</summary>
public static class InputID
{
    public const int LB = DA_InputType.UIPrevious;
    public const int RB = DA_InputType.UINext;
}
