/*
 * Crush damage as a percentage of maximum life, plus actions run after each crush.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class WallCrushData : GameData
{
    public GameAction[] onCrushAction;
    public HandleFloat wallCrushDamageRatio = new HandleFloat(1f, "Wall Crush Damage Ratio", typeof(WallCrushData));
}
