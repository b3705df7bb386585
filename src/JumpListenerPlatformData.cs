/*
 * Holds a jump-listener platform's settings: whether it starts solid and whether it is one-way.
 */
using UnityEngine;

public class JumpListenerPlatformData: GameData
{
    public bool startingState;
    public bool isOneWay;
}
