/// <summary>The input types (DA_InputType) of the player's movement buttons; the dash is the skill button.</summary>
public static class InputBtn
{
    public const int Jump = DA_InputType.Jump;
    public const int Dash = DA_InputType.Skill;
}
