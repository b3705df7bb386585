/*
 * Drives the character's book during an attack. On start, if the controller holds bookTakenFlag,
 * it pushes the charge, channel and general parameters into BookHolder and starts the book attack
 * at once, or leaves that to OnAtkUpdate when startBehaviorWhitDifferedTime is positive. On exit
 * it stops the book attack under the same flag check.
 */
using Magic;
using UnityEngine;

public class SetBookAttackPositionBehavior : GenericAttackBehavior
{
  /// <summary>
  /// Makes the delayed launch fire at most once per attack; OnAtkStart resets it.
  /// </summary>
  bool canLaunchAtk = true;
  public BookHolder bookHolder;
  SetBookAttackData atkdata;
  /// <summary>
  /// Advanced by Time.fixedDeltaTime on each OnAtkUpdate call, whatever atkTime says.
  /// </summary>
  float startingTime = 0f;

  public override void OnAtkStart(AttackSubBehaviorData data, Attack atk)
  {
    base.OnAtkStart(data, atk);

		if (bookHolder.controller.ContainsFlag(bookHolder.bookTakenFlag))
		{

      // Kept for OnAtkUpdate and refreshed only when the flag is present.
      atkdata = data as SetBookAttackData;
      startingTime = 0f;

      canLaunchAtk = true;
      if (atkdata.startBehaviorWhitDifferedTime <= 0)
      {
        if (atkdata.isChargeAttack)
          bookHolder.SetChargeAttackLoopParam(atkdata.isChargeAttack, atkdata.ChargeLoopAnimationIndex, atkdata.ChargeloopTime);

        if (atkdata.isChannelAttack)
          bookHolder.SetChannelAttackLoopParam(atkdata.isChannelAttack, atkdata.ChannelLoopAnimationIndex, atkdata.ChannelloopTime);

        bookHolder.SetBookBehaviorParam(atkdata.maxTravelTime, atkdata.startAnimationWhenInPlace, atkdata.lockUturnWhenSpellStart, atkdata.canBookMoveDuringAttack, atkdata.AnimationAttackIndex);

        // A predetermined position uses the list entry for bookPosition; otherwise
        // OffsetFromPlayer becomes the local position, unless it is zero, which BookHolder treats
        // as no offset.
        if (atkdata.UsePredeterminedPosition)
          bookHolder.StartAttack(atkdata.bookPosition);
        else
          bookHolder.StartAttack(atkdata.bookPosition, atkdata.OffsetFromPlayer);

      }     
    }
  }

  public override void OnAtkExit(AttackSubBehaviorData data, Flag f)
  {
    base.OnAtkExit(data, f);
    if (bookHolder.controller.ContainsFlag(bookHolder.bookTakenFlag))
      bookHolder.StopAttack();
  }

  /// <summary>
  /// Deferred start compares elapsed fixed time against startBehaviorWhitDifferedTime.
  /// </summary>
  public override void OnAtkUpdate(float atkTime, float duration, AttackSubBehaviorData data)
  {
    base.OnAtkUpdate(atkTime, duration, data);

    if (bookHolder.controller.ContainsFlag(bookHolder.bookTakenFlag))
		{
      // Launches on the first update where the accumulated time strictly exceeds the delay,
      // because startingTime is incremented after the check.
      if(atkdata.startBehaviorWhitDifferedTime > 0)
      {
        // Charge and channel attacks also launch here, with their loop parameters set first.
        if (startingTime > atkdata.startBehaviorWhitDifferedTime && canLaunchAtk)
        {
          if (atkdata.isChargeAttack)
            bookHolder.SetChargeAttackLoopParam(atkdata.isChargeAttack, atkdata.ChargeLoopAnimationIndex, atkdata.ChargeloopTime);

          if (atkdata.isChannelAttack)
            bookHolder.SetChannelAttackLoopParam(atkdata.isChannelAttack, atkdata.ChannelLoopAnimationIndex, atkdata.ChannelloopTime);

          bookHolder.SetBookBehaviorParam(atkdata.maxTravelTime, atkdata.startAnimationWhenInPlace, atkdata.lockUturnWhenSpellStart, atkdata.canBookMoveDuringAttack, atkdata.AnimationAttackIndex);

          if (atkdata.UsePredeterminedPosition)
            bookHolder.StartAttack(atkdata.bookPosition);
          else
            bookHolder.StartAttack(atkdata.bookPosition, atkdata.OffsetFromPlayer);

          canLaunchAtk = false;
        }

        startingTime += Time.fixedDeltaTime;
      }
    }
  }

  protected override void LinkAllDependencies()
  {
    base.LinkAllDependencies();

    if(bookHolder == null)
      bookHolder = controller.transform.root.GetComponentInChildren<BookHolder>();
  }
}
