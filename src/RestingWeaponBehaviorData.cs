/*
 * Tunable data for RestingWeaponBehavior: action lists for availability, engage, disengage and end
 * of rest attack, the per-slot timeout, gauge gain per hit and maximum, and updatable action
 * groups for engage and the book.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class RestingWeaponBehaviorData : GameData
{
    public GameAction[] toDoRestBecameAvailable;
    public GameAction[] toDoOnEngagedPlayer;
    public GameAction[] toDoOnDisengagedPlayer;
    public GameAction[] toDoEndOfRestAtk;

    /// <summary>
    /// Seconds, compared against timers advanced by Time.deltaTime.
    /// </summary>
    public HandleFloat timerMaxTime = new HandleFloat(3f, "timerRestMaxTime", typeof(float));
    public HandleFloat restValueToAddOnHit = new HandleFloat(5f, "restValueToAddOnHit", typeof(float));
    [Tooltip("When player is engage For pressing LT to launch of rest")]
    public UpdatableGameActionGroup playerEngaged;
    public HandleFloat maxRestValue = new HandleFloat(100f, "maxRestValue", typeof(float));
    [Tooltip("Updatable apply to book when rest attack is available")]
    public UpdatableGameActionGroup bookRestAvailable;
}
