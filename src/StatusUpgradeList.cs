using System;
using System.Collections.Generic;

/// <summary>
/// Upgrades that a weapon level turns on in statuses of its owner, by status.
/// </summary>
[Serializable]
public class StatusUpgradeList
{
    [Serializable]
    public class StatusUpgrade
    {
        public GenericStatusData status;
        public List<int> upgradeIds = new List<int>();
    }

    public List<StatusUpgrade> upgrades = new List<StatusUpgrade>();
}
