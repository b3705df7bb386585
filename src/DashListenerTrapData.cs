/*
 * Flags that choose whether the dash trap attacks when a dash starts, ends, or both.
 */
using UnityEngine;

public class DashListenerTrapData : GameData
{
    public bool activateAtDashEnd = false;
    public bool activateAtDashStart = true;
}
