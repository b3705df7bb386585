/*
 * Holds the settings LootManager reads: the spawner categories it collects and, for each world
 * depth, a table that maps weapon levels to probabilities.
 */
using System.Collections.Generic;
using DeathAP.Player;
using Magic.Progression;
using Magic.RoomEditor.Runtime.Naughty_Attributes;
using Sirenix.OdinInspector;
using UnityEngine;

public class LootManagerData : GameData
{
    
    [System.Serializable]
    public class NaturalUpgradeWeapon
    {
        [HideInInspector]
        public string groupName = "World";
        /// <summary>
        /// Matched against the level manager's current depth in GetLevelOfDroppedWeapon.
        /// </summary>
        public int worldLevelIndex;

        [System.Serializable]
        public class LevelProbability
        {
            [HideInInspector]
            public string groupName = "Weapon Level";
            public int level;
            /// <summary>
            /// Each probability is the width of a consecutive slice of [0,1), taken in list order.
            /// The entries should sum to at most 1 so that every level can be reached.
            /// </summary>
            [Range(0, 1)]
            public float probability;
            
            
        }

        public List<LevelProbability> weaponProbabilityByLevel = new List<LevelProbability>();
        
    }
    /// <summary>
    /// Category ids compared against each spawner's category when the spawner list is built.
    /// </summary>
    [SpawnerCategories]
    public List<int> authorizedSpawnerCategories = new List<int>();
    public List<NaturalUpgradeWeapon> naturalWeaponUpgrade = new List<NaturalUpgradeWeapon>(); 

}
