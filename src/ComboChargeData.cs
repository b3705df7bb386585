/*
 * Maps how long a charge input was held to a charge level and that level's combo attack. The
 * attacks list is scanned in order against each entry's maxWaitingTime; the first entry whose
 * threshold exceeds the wait wins, and waits past every threshold fall to the last entry. Each
 * level owns an action group: BeginChargeLevel starts it, and StopChargeAtLevel stops it together
 * with all the levels below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Magic.Helpers;
using UnityEngine;

public class ComboChargeData : GameData
{
    [Serializable]
    public class ChargeAttack
    {
        public float maxWaitingTime;
        public UpdatableGameActionGroup toDoDuringCharge;

        public ComboData.ComboElement associatedAttack            = new ComboData.ComboElement();
        public ComboData.ComboElement associatedDashAttak         = new ComboData.ComboElement();
    }

    public int chargeAnimIndex;

    public int ChargeAnimTypeParam { get { return chargeAnimTypeParam; } }


    public GameAction[] onBeginChargeActions;
    public GameAction[] onChargeAttackCancel;


    public UpdatableGameActionGroup toDoDuringChargeGlobal;

    [SerializeField]
    public List<ChargeAttack> attacks;

    /// <summary>
    /// The hash of the "Attack_Index" animator parameter is computed once per instance and exposed
    /// through ChargeAnimTypeParam.
    /// </summary>
    private int chargeAnimTypeParam = Animator.StringToHash("Attack_Index");



    /// <summary>
    /// With thresholds 0.5, 1.0 and 2.0, a wait of 0.7 returns entry 1's attack and a wait of 3
    /// returns the last entry's attack; an empty list returns null.
    /// </summary>
    public ComboData.ComboElement GetAttack(float waitTime)
    {        
        for (int i = 0; i < attacks.Count; i++)
        {
            if (waitTime < attacks[i].maxWaitingTime)
            {
                return attacks[i].associatedAttack;
            }
        }
        return attacks.Count > 0 ? attacks[attacks.Count - 1].associatedAttack : null;
    }

    /// <summary>
    /// Out-of-range high levels and an empty list return null; otherwise dashAttack picks the dash
    /// element over the normal one.
    /// </summary>
    public ComboData.ComboElement GetAttack(int chargeLevel, bool dashAttack)
    {
        if(attacks.Count>0 && chargeLevel < attacks.Count)
        {
            if (dashAttack)
            {
                return attacks[chargeLevel].associatedDashAttak;
            }
            else
            {
                return attacks[chargeLevel].associatedAttack;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs the same scan as GetAttack(float) but returns the index. An empty list gives 0, which
    /// GetAttack(int, bool) then turns into null.
    /// </summary>
    public int GetChargeLevel(float waitTime)
    {
        for (int i = 0; i < attacks.Count; i++)
        {
            if (waitTime < attacks[i].maxWaitingTime)
            {
                return i;
            }
        }
        return attacks.Count > 0 ? attacks.Count -1 : 0;
    }

    public void BeginChargeLevel(int level, MagicBehavior caller)
    {
        // level + 1 > Count means level >= Count, so an out-of-range level starts nothing.
        if (level + 1 > attacks.Count)
            return;

        attacks[level].toDoDuringCharge.StartAll(caller);
    }

    public void StopChargeAtLevel(int level, MagicBehavior caller)
    {
        // Stops levels 0 through level, capped at the list size, so stopping a high level also
        // stops the groups started for the lower levels.
        for (int i = 0; i <= level && i < attacks.Count; i++)
        {
            attacks[i].toDoDuringCharge.StopAll(caller);
        }
    }

    #region EditorOnly

    /// <summary>
    /// Creates a new entry whose two combo elements start with ligthDisplay set.
    /// </summary>
    private ChargeAttack CustomAddFunction()
    {
        return new ChargeAttack() {
            associatedAttack    = {ligthDisplay = true},
            associatedDashAttak = {ligthDisplay = true}
        };
    }

    #endregion


    #region Data

    #endregion
}
