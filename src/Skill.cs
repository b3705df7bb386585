/// <summary>
/// A skill of a character that its skill button uses (SkillsManager): whether it can be used now,
/// using it, and its updates while it is the current skill.
/// </summary>
public abstract class Skill : MagicBehavior
{
    public abstract bool CanUseNow();
    public abstract void Use();
    public abstract void UpdateSkill();
    public abstract void FixedUpdateSkill();
    /// <summary>The per-frame update that reads the skill's own input.</summary>
    public abstract void UpdateSkillWithInput();
    public abstract SkillData GetSkillData();
}
