/*
 * ScriptableObject holding the permanent upgrade list together with per-level integer and
 * gift-pack lists, a shop promo chance, a localization term and a modifier array.
 */
using Magic.Core;
using Magic.Helpers;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.Core
{
    public class PermanentUpgradeListData : ScriptableObject
    {
        public List<PermanentUpgrade> upgradeList;
        public List<int> xptoGoToNextLevelList;
        public float shopPromoChance;
        public List<ElevatorGiftPackBehaviour.GiftPack> giftPerElevatorLevel;

        [I2Term]
        public string levelTerm;

        public GlobalDataModifier[] obsoleteModifier;
    }
}
