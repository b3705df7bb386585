using UnityEngine;

/// <summary>
/// Base of the game's tuning assets; behaviours read their settings from one.
/// </summary>
public class GameData : ScriptableObject
{
}
