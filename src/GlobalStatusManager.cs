using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The statuses that the run puts on every controller its filter matches: those enabled now and
/// those enabled later, until ClearGlobalStatus.
/// </summary>
public class GlobalStatusManager : SingletonMagic<GlobalStatusManager>
{
    /// <summary>
    /// A status and the controllers it goes on: those of one of controllerTypes that hold every
    /// tag of controllerTags; an empty list does not filter.
    /// </summary>
    [Serializable]
    public class GlobalStatusAndFilter
    {
        public GenericStatusData status;
        public StatusChance chance;
        public List<string> controllerTypes = new List<string>();
        public List<string> controllerTags = new List<string>();

        public bool Matches(MagicCustomController controller)
        {
            if (controller == null)
                return false;
            if (controllerTypes.Count > 0 && !controllerTypes.Contains(controller.controllerType))
                return false;
            return controllerTags.TrueForAll(tag => controller.controllerTags.Contains(tag));
        }
    }

    /// <summary>
    /// Whether hits show their damage as floating text.
    /// </summary>
    public bool displayFloatingText = true;

    private readonly List<(GlobalStatusAndFilter filter, StatusChance chance)> globalStatus = new List<(GlobalStatusAndFilter, StatusChance)>();

    public virtual bool CanDisplayFloatingText()
    {
        return displayFloatingText;
    }

    public void AddNewGlobalStatus(GlobalStatusAndFilter filter, StatusChance chance)
    {
        if (filter == null || filter.status == null)
            return;
        globalStatus.Add((filter, chance));
        foreach (MagicCustomController controller in MagicCustomController.allControllers.ToList())
            Apply(controller, filter, chance);
    }

    /// <summary>
    /// Takes every global status off the controllers that have it and forgets them.
    /// </summary>
    public void ClearGlobalStatus()
    {
        foreach (MagicCustomController controller in MagicCustomController.allControllers.ToList())
        {
            if (controller == null || !controller.TryGetSpecificBehavior(out StatusBehavior statusBehavior))
                continue;
            foreach ((GlobalStatusAndFilter filter, StatusChance chance) in globalStatus)
            {
                if (HasStatus(statusBehavior, filter.status, chance))
                    statusBehavior.UnregisterStatusChance(filter.status, chance);
            }
        }
        globalStatus.Clear();
    }

    /// <summary>
    /// Puts the global statuses on the controllers enabled since they were added.
    /// </summary>
    protected void Update()
    {
        if (globalStatus.Count == 0)
            return;
        foreach (MagicCustomController controller in MagicCustomController.allControllers.ToList())
        {
            foreach ((GlobalStatusAndFilter filter, StatusChance chance) in globalStatus)
                Apply(controller, filter, chance);
        }
    }

    private static void Apply(MagicCustomController controller, GlobalStatusAndFilter filter, StatusChance chance)
    {
        if (!filter.Matches(controller) || !controller.TryGetSpecificBehavior(out StatusBehavior statusBehavior))
            return;
        if (!HasStatus(statusBehavior, filter.status, chance))
            statusBehavior.RegisterEffect(filter.status, 0f, chance, null, 0, false);
    }

    private static bool HasStatus(StatusBehavior statusBehavior, GenericStatusData status, StatusChance chance)
    {
        return statusBehavior.AllEffects.Exists(effect => effect.MyStatuData == status && (chance == null || effect.CurrentStatusChances.Contains(chance)));
    }
}
