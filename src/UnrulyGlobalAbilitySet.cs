/*
 * Binds GlobalAbilitySet to UnrulyAbilitySet and adds nothing of its own.
 */
using Magic.Gameplay;

public class UnrulyGlobalAbilitySet : GlobalAbilitySet<UnrulyAbilitySet>
{
    
}
