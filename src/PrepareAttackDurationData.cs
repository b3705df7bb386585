/*
 * Per-attack data for PrepareAttackDurationBehaviour: release delay in seconds and whether the
 * prepare animation is rescaled.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using MagicLoading.Runtime.Loading;
using UnityEngine;

public class PrepareAttackDurationData : AttackSubBehaviorData
{
    public float releaseAfter = 0.5f;
    public bool scalePrepareAnimDuration = false;
    public override int uniqueID => 14;
    public override System.Type neededBehavior => typeof(PrepareAttackDurationBehaviour);
}
