/*
 * Game action that changes the soul counter manager from inspector settings. It can set its state,
 * its value and each of the four period and per-period bounds, each by SET, INCREASE or RESET. The
 * groups run in a fixed order: state, value, min period, max period, min per-period, then max
 * per-period. Every set or increase runs the manager's CheckLimits, so an earlier step can move a
 * later bound.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

public class UpdateSoulCounterManagerAction : GameAction
{
    /// <summary>
    /// Used only by the value group: SET stores it, INCREASE adds it, and RESET ignores it and
    /// stores 0.
    /// </summary>
    public int value = 10;
    public bool setState;
    /// <summary>
    /// ShowIf and HorizontalGroup are Odin inspector attributes and only change how the fields
    /// appear in the editor.
    /// </summary>
    [ShowIf("setState"), HorizontalGroup("State")]
    public SoulCounterManager.EState newState;
    public bool setNumber;
    [ShowIf("setNumber"), HorizontalGroup("State")]
    public EBehavior setNumberBehavior;
    
    public bool setMinPeriodBound;
    [ShowIf("setMinPeriodBound")]
    public int newMinPeriodBound;
    /// <summary>
    /// Defaults to INCREASE, unlike setNumberBehavior, which defaults to the first member, SET.
    /// </summary>
    public EBehavior newMinPeriodBoundBehavior = EBehavior.INCREASE;
    
    public bool setMaxPeriodBound;
    [ShowIf("setMaxPeriodBound")]
    public int newMaxPeriodBound;
    public EBehavior newMaxPeriodBoundBehavior = EBehavior.INCREASE;

    public bool setMinIncreasePerPeriodBound;
    [ShowIf("setMinIncreasePerPeriodBound")]
    public int newMinIncreasePerPeriodBound;
    public EBehavior newMinIncreasePerPeriodBoundBehavior = EBehavior.INCREASE;

    [Space]
    public bool setMaxIncreasePerPeriodBound;
    [ShowIf("setMaxIncreasePerPeriodBound")]
    public int newMaxIncreasePerPeriodBound;
    public EBehavior newMaxIncreasePerPeriodBoundBehavior = EBehavior.INCREASE;
    
    public override void Action(MonoBehaviour actionCaller)
    {
        // State goes first, so switching to RUNNING starts the increase coroutine before the value
        // and bounds below change, and its first draw uses the bounds as they were.
        if(setState)
            SoulCounterManager.singleton.ChangeState(newState);

        if (setNumber)
        {
            switch (setNumberBehavior)
            {
                case EBehavior.SET:
                    SoulCounterManager.singleton.SetNumber(value);
                    break;
                case EBehavior.INCREASE:
                    SoulCounterManager.singleton.AddValue(value);
                    break;
                case EBehavior.RESET:
                    SoulCounterManager.singleton.SetNumber(0);
                    break;
            }
        }
        
        if(setMinPeriodBound)
        {
            switch (newMinPeriodBoundBehavior)
            {
                case EBehavior.SET:
                    // Only the min argument is passed, so the max keeps the default -1, which the
                    // manager reads as unchanged.
                    SoulCounterManager.singleton.ChangePeriodBounds(newMinPeriodBound);
                    break;
                case EBehavior.INCREASE:
                    SoulCounterManager.singleton.IncreasePeriodBounds(newMinPeriodBound);
                    break;
                case EBehavior.RESET:
                    // Restores only the min default and runs no CheckLimits.
                    SoulCounterManager.singleton.ResetPeriodBounds(true, false);
                    break;
            }
        }
        
        if(setMaxPeriodBound)
        {
            switch (newMaxPeriodBoundBehavior)
            {
                case EBehavior.SET:
                    // Example: if the min step set min to 12, CheckLimits already raised a max of
                    // 10 to 12. Setting max to 8 here stores 8, and CheckLimits raises it back to
                    // 12.
                    SoulCounterManager.singleton.ChangePeriodBounds(-1, newMaxPeriodBound);
                    break;
                case EBehavior.INCREASE:
                    SoulCounterManager.singleton.IncreasePeriodBounds(0, newMaxPeriodBound);
                    break;
                case EBehavior.RESET:
                    SoulCounterManager.singleton.ResetPeriodBounds(false, true);
                    break;
            }
        }
        
        if(setMinIncreasePerPeriodBound)
        {
            switch (newMinIncreasePerPeriodBoundBehavior)
            {
                case EBehavior.SET:
                    SoulCounterManager.singleton.ChangePerPeriodIncrease(newMinIncreasePerPeriodBound);
                    break;
                case EBehavior.INCREASE:
                    // Passes 0 for the max, which leaves it as is before CheckLimits.
                    SoulCounterManager.singleton.IncreasePerPeriodIncrease(newMinIncreasePerPeriodBound);
                    break;
                case EBehavior.RESET:
                    SoulCounterManager.singleton.ResetPerPeriodIncrease(true, false);
                    break;
            }
        }
        if(setMaxIncreasePerPeriodBound)
        {
            switch (newMaxIncreasePerPeriodBoundBehavior)
            {
                case EBehavior.SET:
                    SoulCounterManager.singleton.ChangePerPeriodIncrease(-1, newMaxIncreasePerPeriodBound);
                    break;
                case EBehavior.INCREASE:
                    SoulCounterManager.singleton.IncreasePerPeriodIncrease(0, newMaxIncreasePerPeriodBound);
                    break;
                case EBehavior.RESET:
                    SoulCounterManager.singleton.ResetPerPeriodIncrease(false, true);
                    break;
            }
        }
    }


	/// <summary>
	/// For bounds, these map onto the manager's Change, Increase and Reset methods. For the value,
	/// they map onto SetNumber, AddValue and SetNumber(0).
	/// </summary>
	[Serializable]
    public enum EBehavior
    {
        SET,
        INCREASE,
        RESET
    }
}
