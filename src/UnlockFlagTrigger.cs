/*
 * Adds flags to the GlobalFlagsHandler singleton: the hand-set list, or, in Random mode with a
 * RandomFlagBehaviour assigned, that behaviour's drawn flags.
 */
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;

/// <summary>
/// Unlocks flags for good: the set ones (Manual) or those its random flag drew (Random).
/// </summary>
public class UnlockFlagTrigger : MagicBehavior
{
    public enum FlagSelectionType
    {
        Manual,
        Random
    }

    public int ID;

    public List<Flag> flags = new List<Flag>();

    public FlagSelectionType flagSelectionType;

    public RandomFlagBehaviour randomFlag;

    public new virtual void Awake()
    {
        base.Awake();
    }

    public virtual List<MagicAsset> GetDynamicReferences()
    {
        return new List<MagicAsset>();
    }

    public void UnlockFlags(MagicCustomController user)
    {
        // Random mode with no randomFlag falls back to the manual list, and nothing is added when
        // no GlobalFlagsHandler exists.
        List<Flag> toUnlock = flagSelectionType == FlagSelectionType.Random && randomFlag != null ? randomFlag.RandomFlags : flags;
        if (GlobalFlagsHandler.singleton)
            GlobalFlagsHandler.singleton.AddFlags(toUnlock);
    }
}
