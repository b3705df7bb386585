using UnityEngine;

/// <summary>
/// The decisions of an enemy in combat: which combat behaviour it moves with, and when it attacks.
/// It attacks a target within attackRange once decisionCooldown seconds have passed since its
/// last decision; attackOnCombatStart makes the first decision of a combat wait for no cooldown.
/// </summary>
public class CombatBehaviorHandler : MagicBehavior, IOnUpdate
{
    public CombatBehavior myCombatBehavior;
    public ComplexFightComponent fight;
    public UturnHandler uturn;
    public float attackRange = 2f;
    public float decisionCooldown = 1f;
    /// <summary>Beyond this distance from its target, the enemy leaves combat.</summary>
    public float exitCombatDistance = 15f;
    public bool attackOnCombatStart;

    private float cooldown;
    private bool forcedDecision;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (myCombatBehavior == null)
        {
            myCombatBehavior = controller.GetComponentInChildren<CombatBehavior>();
        }
        if (fight == null)
        {
            fight = controller.GetComponentInChildren<ComplexFightComponent>();
        }
        if (uturn == null)
        {
            uturn = controller.GetComponentInChildren<UturnHandler>();
        }
    }

    public void OnUpdate()
    {
        if (cooldown > 0f)
        {
            cooldown -= Time.deltaTime;
        }
    }

    /// <summary>Starts a combat: the first behaviour that CanChoose moves the enemy (the current one when none can).</summary>
    public void InitCombatBehaviour()
    {
        foreach (CombatBehavior behaviour in controller.GetComponentsInChildren<CombatBehavior>())
        {
            if (behaviour.CanChoose())
            {
                myCombatBehavior = behaviour;
                break;
            }
        }
        ReinitCooldown();
        forcedDecision = attackOnCombatStart;
    }

    public void ReinitCooldown()
    {
        cooldown = decisionCooldown;
    }

    public void CleanForcedDecisions()
    {
        forcedDecision = false;
    }

    private static bool IsDead(MagicCustomController target)
    {
        return target.TryGetSpecificBehavior(out ClassicHealthManager health) && health.IsDead;
    }

    private float DistanceTo(MagicCustomController target)
    {
        return Vector2.Distance(target.Transform.position, controller.transform.position);
    }

    public bool ShouldExitCombat(MagicCustomController target)
    {
        return target == null || IsDead(target) || DistanceTo(target) > exitCombatDistance;
    }

    public bool AtLeastOnePossibleAtk(MagicCustomController target)
    {
        return target != null && fight != null && !fight.IsInAtk && fight.CoodownBeforeNextAttack <= 0f
            && !IsDead(target) && DistanceTo(target) <= attackRange;
    }

    /// <summary>Attacks the target, turned toward it, when an attack is possible and the cooldown (or a forced decision) allows it.</summary>
    public void CheckPossibleDecision(MagicCustomController target)
    {
        if ((cooldown > 0f && !forcedDecision) || !AtLeastOnePossibleAtk(target))
        {
            return;
        }
        forcedDecision = false;
        cooldown = decisionCooldown;
        if (uturn != null)
        {
            float side = target.Transform.position.x - controller.transform.position.x;
            if (side != 0f && Mathf.Sign(side) != uturn.GetSpriteDirection())
            {
                uturn.FlipCharacter(true);
            }
        }
        fight.ChooseAndPerformAttack(false);
    }
}
