using System;
using System.Collections.Generic;

/// <summary>
/// The abilities of the game's ability enum T that are locked for every player; an ability is
/// available while no set in play locks it.
/// </summary>
public class GlobalAbilitySet<T> : MagicBehavior, IOnDestroy where T : struct, Enum
{
    private static GlobalAbilitySet<T> instance;

    public List<T> lockedAbilities = new List<T>();

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        instance = this;
    }

    public void OnDestroyBehavior()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>ability is the ability's value in T.</summary>
    public static bool IsAbilityAvailable(int ability)
    {
        return instance == null || !instance.lockedAbilities.Exists(locked => Convert.ToInt32(locked) == ability);
    }
}
