using UnityEngine;

/// <summary>
/// Settings of one kind of game; each kind tells how long its game has been running.
/// </summary>
public abstract class GameplayHandler : ScriptableObject
{
    public abstract float GetElapsedTime();
}
