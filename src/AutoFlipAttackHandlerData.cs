/*
 * Auto-flip settings per weapon. Each entry adds a curve that maps seconds since the flip to the
 * highest horizontal input that still keeps the turn.
 */
using Magic;
using System.Collections.Generic;
using UnityEngine;

public class AutoFlipAttackHandlerData : AttackHelperData<AutoFlipAttackHandlerData.AutoFlipParams>
{
    public List<AutoFlipParams> paramsByWeapons = new List<AutoFlipParams>();

    protected override List<AutoFlipParams> ParamsByWeapons { get => paramsByWeapons; }

    [System.Serializable]
    public class AutoFlipParams : ParamsByWeapon
    {
        public AnimationCurve horizontalInputLimitOverTime = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.3f);
    }
}
