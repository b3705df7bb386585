/*
 * Attack approach speed and target offset that BookHolder passes to BookBehavior.StartAttack.
 */
using Magic;
using UnityEngine;

public class BookHolderData : GameData
{
  public float attackMovementSpeed = 5;
  public Vector2 attackTargetOffset = new Vector2(0, 0);
}
