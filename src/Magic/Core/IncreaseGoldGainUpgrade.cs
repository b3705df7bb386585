/*
 * Permanent upgrade that writes its percentage into PermanentUpgradesManager.BonusGoldPercentage,
 * optionally logging it first.
 */
using Magic.Core;
using Magic.Gameplay;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

namespace Magic.Core
{
    public class IncreaseGoldGainUpgrade : PermanentUpgrade
    {
        public int increaseGoldGainPercentage = 0;

        public override void ApplyUpgrade()
        {
            if (PermanentUpgradesManager.singleton.showDebugMessages)
            {
                Debug.Log("!!!! Increase gold by " + increaseGoldGainPercentage + "%");
            }
            // This assigns rather than adds, so applying two of these leaves the later one's
            // value.
            PermanentUpgradesManager.singleton.BonusGoldPercentage = increaseGoldGainPercentage;
        }
    }
}
