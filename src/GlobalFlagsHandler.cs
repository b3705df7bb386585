using System.Collections.Generic;

/// <summary>
/// The flags unlocked for the whole game, outside any controller. The save stores and restores
/// them by guid through UnlockedFlagIds and SetUnlockedFlagIds.
/// </summary>
public class GlobalFlagsHandler : SingletonMagic<GlobalFlagsHandler>
{
    public enum GlobalFlagType
    {
        GLOBAL
    }

    public List<Flag> globalFlags = new List<Flag>();

    private readonly HashSet<string> unlockedFlagIds = new HashSet<string>();

    public IEnumerable<string> UnlockedFlagIds => unlockedFlagIds;

    /// <summary>
    /// Replaces the unlocked set with the saved ids; flags in globalFlags that are not in it are
    /// dropped.
    /// </summary>
    public void SetUnlockedFlagIds(IEnumerable<string> ids)
    {
        unlockedFlagIds.Clear();
        if (ids != null)
        {
            unlockedFlagIds.UnionWith(ids);
        }
        globalFlags.RemoveAll(f => f == null || !unlockedFlagIds.Contains(f.GetGuid()));
    }

    private void AddFlag(Flag flag)
    {
        if (flag == null)
            return;
        unlockedFlagIds.Add(flag.GetGuid());
        if (!globalFlags.Contains(flag))
            globalFlags.Add(flag);
    }

    public void AddFlags(List<Flag> flags)
    {
        for (int i = 0; i < flags.Count; i++)
        {
            AddFlag(flags[i]);
        }
    }

    public void RemoveFlag(Flag flag)
    {
        if (flag == null)
            return;
        unlockedFlagIds.Remove(flag.GetGuid());
        globalFlags.RemoveAll(f => f == null || f.GetGuid() == flag.GetGuid());
    }

    public void RemoveFlags(List<Flag> flags)
    {
        for (int i = 0; i < flags.Count; i++)
        {
            RemoveFlag(flags[i]);
        }
    }

    /// <summary>
    /// controllerType is for per-controller flag types; GLOBAL, the only one, ignores it.
    /// </summary>
    public bool CheckFlag(Flag flag, GlobalFlagType flagType, string controllerType)
    {
        return flag != null && unlockedFlagIds.Contains(flag.GetGuid());
    }
}
