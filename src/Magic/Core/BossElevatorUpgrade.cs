/*
 * Permanent upgrade that appends its BossElevatorData entry to the manager's bossElevatorList each
 * time it is applied.
 */
using Magic.Core;
using UnityEngine;

namespace Magic.Core
{
    public class BossElevatorUpgrade : PermanentUpgrade
    {
        public BossElevatorSelectionUI.BossElevatorData data;

        public override void ApplyUpgrade()
        {
            PermanentUpgradesManager.singleton.bossElevatorList.Add(data);
        }
    }
}
