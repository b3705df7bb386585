/// <summary>The data of a skill (Skill.GetSkillData): what every skill's tuning asset is.</summary>
public class SkillData : GameData
{
}
