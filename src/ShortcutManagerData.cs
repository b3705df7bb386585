/*
 * Holds the tuning values read by ShortcutManager: the hold time before the menu opens, the enemy
 * scan interval and radius, the delay after combat, the actions run when enemies are near, and the
 * room categories where no back shortcut is created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Magic;
using Magic.UI;
using Sirenix.Serialization;
using Magic.Helpers;
using Sirenix.OdinInspector;

public class ShortcutManagerData : GameData
{
    public GameAction[] enemyNearGameAction;
    [I2Term] public string enemiesNearTerm;
    public float durationToPress = 0.25f;
    [RoomCategories] public List<int> roomCategories = new List<int>();
    public float checkEvery = 0.5f;
    public float range = 10;
    public float delayAfterCombat = 2;
    public Vector2 textXOffset = new Vector2(-1, 1);
    public Vector2 textYOffset = new Vector2(1, 2);
}
