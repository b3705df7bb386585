/*
 * Holds the fall damage levels, shared landing actions and the damage type used by the fall damage
 * behaviour.
 */
using Rewired.Integration.UnityUI;
using UnityEngine;

public class FallDamageData : GameData
{

  public FallDamageLevelInfo[] fallDamageLevels;

  public GameAction[] commonOnTouchGroundAction;

  [DamageType]
  public int fallDamageType;


  /// <summary>
  /// Picks the level with the greatest height strictly below the fall distance. Levels of 2, 5 and
  /// 8 with a 6 fall give 5, and a fall of exactly 5 gives 2. It returns null when the fall clears
  /// no level.
  /// </summary>
  public FallDamageLevelInfo GetBestLevel(float fallDistance)
  {
    float bestHeight = -1;
    int indexBest = -1;

    for (int i = 0; i < fallDamageLevels.Length;i++)
    {
      if (fallDistance > fallDamageLevels[i].height && fallDamageLevels[i].height > bestHeight)
      {
        indexBest = i;
        bestHeight = fallDamageLevels[i].height;
      }
    }

    if (indexBest == -1)
    {
      return null;
    }

    return fallDamageLevels[indexBest];
  }

  [System.Serializable]
  public class FallDamageLevelInfo
  {
    public float height;
    public HandleFloat damageRatio = new HandleFloat(10, "Fall Damage ratio", typeof(FallDamageLevelInfo));

    public float collisionRadius = 1f;
    public float collisionHeight = 1f;
    public HandleFloat collisionDamageRatio = new HandleFloat(10, "Fall collision Damage ratio", typeof(FallDamageLevelInfo));

    public GameAction[] onTouchGround;
  }
}
