using UnityEngine;

public class ControllerMovementData : GameData
{
    public HandleFloat speedXHandle = new HandleFloat(6f, nameof(speedXHandle), typeof(ControllerMovement));
    public HandleFloat speedYHandle = new HandleFloat(6f, nameof(speedYHandle), typeof(ControllerMovement));
    /// <summary>Units per second the velocity changes by, per second, while inertia is on; 0 changes it at once.</summary>
    public float acceleration = 60f;
}
