/*
 * Settings-free attack data that links ID 101 to IgnoreOverlapRepulsorBehaviour.
 */
using UnityEngine;
using Magic.MagicAttack;

public class IgnoreOverlapRepulsorData : AttackSubBehaviorData
{
    public override int uniqueID => 101;

    public override System.Type neededBehavior => typeof(IgnoreOverlapRepulsorBehaviour);
}
