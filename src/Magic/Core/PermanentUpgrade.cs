/*
 * Abstract ScriptableObject base for permanent upgrades: subclasses implement ApplyUpgrade, while
 * shared fields hold a level, override targets and a localization term.
 */
using Magic.Helpers;
using UnityEngine;
using UnityEngine.Serialization;

namespace Magic.Core
{
    public abstract class PermanentUpgrade : ScriptableObject
    {
        public int upgradeLevel = 0;
        public bool overrideOtherUpgrade;
        public PermanentUpgrade[] upgradeToOverride;

        [I2Term]
        public string descriptionTerm;

        public abstract void ApplyUpgrade();
    }
}
