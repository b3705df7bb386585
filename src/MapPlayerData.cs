using UnityEngine;

/// <summary>
/// What the map reads from the player each frame: where the player is and the map inputs.
/// </summary>
public struct MapPlayerData
{
    public Vector3 playerPosition;
    public float zoomInput;
    public float moveXInput;
    public float moveYInput;
}
