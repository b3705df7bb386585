/*
 * Chooses one active skill and drives it. LinkAllDependencies picks the default, SetThisFlags
 * repeats the choice against a new list of flags, and the update callbacks go only to the current
 * skill.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The skills of a character; the skill button uses allData.CurrentData, the first skill coupled
/// with a flag the controller holds, else the default skill.
/// </summary>
public class SkillsManager : MagicBehavior, IFlagable, IOnUpdate, IOnFixedUpdate
{
    [Serializable]
    public class SkillCouple
    {
        public Flag flag;
        public Skill skill;
    }

    [Serializable]
    public class FlagToSkill
    {
        public Skill defaultSkill;
        public List<SkillCouple> flagToSkillCouples = new List<SkillCouple>();

        public Skill CurrentData { get; set; }

        public void Refresh(List<Flag> flags)
        {
            // Find returns the first match in list order, so earlier couples win when several of
            // their flags are held; a couple with a missing flag or skill is skipped.
            SkillCouple couple = flagToSkillCouples.Find(c => c != null && c.flag != null && c.skill != null && flags.Contains(c.flag));
            // With no match the default is used, and it may be null, in which case the updates do
            // nothing.
            CurrentData = couple != null ? couple.skill : defaultSkill;
        }
    }

    public FlagToSkill allData = new FlagToSkill();

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (allData.defaultSkill == null)
        {
            // When unset, the first Skill found under the controller becomes the default.
            allData.defaultSkill = controller.GetComponentInChildren<Skill>();
        }
        allData.CurrentData = allData.defaultSkill;
    }

    public void SetThisFlags(List<Flag> flags)
    {
        allData.Refresh(flags);
    }

    public void OnUpdate()
    {
        if (allData.CurrentData != null)
        {
            // Runs every frame in this order: first the plain update, then the one that reads
            // input.
            allData.CurrentData.UpdateSkill();
            allData.CurrentData.UpdateSkillWithInput();
        }
    }

    public void OnFixedUpdate()
    {
        if (allData.CurrentData != null)
        {
            allData.CurrentData.FixedUpdateSkill();
        }
    }
}
