/*
 * Idle-follow tuning that BookBehavior reads: a speed multiplier and an offset from BookTarget.
 */
using Magic;
using UnityEngine;

public class BookBehaviorData : GameData
{
  public float movementSpeed = 5;
  public Vector2 bookTargetOffset = new Vector2(0, 0);
}
