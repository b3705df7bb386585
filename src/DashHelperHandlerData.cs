/*
 * Settings for the dash helper: a global on/off switch and a list of per-weapon parameters, passed
 * to the base class through ParamsByWeapons.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

public class DashHelperHandlerData : AttackHelperData<DashHelperHandlerData.DashParams>
{
    [System.Serializable]
    public class DashParams : AttackHelperDataBase.ParamsByWeapon
    {
        /// <summary>
        /// Seconds after a dash ends during which an attack can pull the player to an enemy.
        /// </summary>
        public float timeForAttackMoveCloseAfterDash = 1f;
        /// <summary>
        /// Horizontal input above this, while facing away from the enemy, cancels the pull.
        /// </summary>
        public float horizontalInputLimit = 0.6f;
    }

    public bool isGlobalyEnabled = true;
    
    public List<DashParams> paramsByWeapons = new List<DashParams>();
    protected override List<DashParams> ParamsByWeapons => paramsByWeapons;

    /// <summary>
    /// Returns the largest window in the list. Example: windows of 1 and 0.5 give 1. An empty list
    /// gives float.MinValue, so the expiry test always succeeds and the helper never acts.
    /// </summary>
    public float GetMaxTimeAfterDash()
    {
        float max = float.MinValue;
        foreach (DashParams param in paramsByWeapons)
        {
            if (param.timeForAttackMoveCloseAfterDash > max)
            {
                max = param.timeForAttackMoveCloseAfterDash;
            }
        }

        return max;
    }
}
