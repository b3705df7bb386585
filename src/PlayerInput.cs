/// <summary>Input types (DA_InputType) of the player's skills.</summary>
public enum PlayerInput
{
    SkillUtility = DA_InputType.Skill
}
