/*
 * Serializable per-weapon settings shared by all attack helpers: activation, covered weapons,
 * excluded attacks, facing rule and the distance range that triggers a helper.
 */
using Magic;
using System.Collections.Generic;
using UnityEngine;

public abstract class AttackHelperDataBase : GameData
{
    [System.Serializable]
    public abstract class ParamsByWeapon
    {
        public bool isEnable = true;

        public List<Flag> concernedWeapons = new List<Flag>();

        public List<Attack> forbiddenAttacks = new List<Attack>();

        public EFacingBehavior facingBehavior = EFacingBehavior.ALWAYS_PRIO;

        /// <summary>
        /// Subtracted from a facing target's distance under BONUS_DISTANCE.
        /// </summary>
        public float isFacingBonusDistance = 1f;
        /// <summary>
        /// Maximum distance for a facing target under THRESHOLD.
        /// </summary>
        public float isFacingDistanceThreshold = 2f;

        public float minDistanceToProc = 2.5f;


        [Tooltip("If the distance is higher than this threshold, then we won't move the player close to the enemy.")]
        public float maxDistanceToProc = 5f;

        [System.Serializable]
        public enum EFacingBehavior
        {
        BONUS_DISTANCE,
            ALWAYS_PRIO,
            THRESHOLD,
        }
    }
}
