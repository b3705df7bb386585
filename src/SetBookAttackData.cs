/*
 * Per-attack settings read by SetBookAttackPositionBehavior: a target slot or player offset,
 * animation and loop indices with their durations, travel rules and an optional start delay.
 * uniqueID and neededBehavior tie this data to that behavior.
 */
using UnityEngine;
using System;

public class SetBookAttackData : AttackSubBehaviorData
{
  public bool UsePredeterminedPosition;

    [BookTargetListData]
    public int bookPosition = 0;
    public Vector2 OffsetFromPlayer;
    public int AnimationAttackIndex;
    public bool isChargeAttack = false;
    public int ChargeLoopAnimationIndex;
    public float ChargeloopTime;
    public bool isChannelAttack = false;
    public int ChannelLoopAnimationIndex;
    public float ChannelloopTime;


    public bool startAnimationWhenInPlace = false;
    public bool lockUturnWhenSpellStart = false;
    public bool canBookMoveDuringAttack = false;
    public float startBehaviorWhitDifferedTime = 0;
    public float maxTravelTime;


    public override int uniqueID => 15;
  public override Type neededBehavior => typeof(SetBookAttackPositionBehavior);
}
