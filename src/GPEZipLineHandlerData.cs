/*
 * Tuning for GPEZipLineHandler. Times are seconds summed from fixed steps, and distances and
 * offsets are world units compared against the two points' positions.
 */
using UnityEngine;
using Magic.RoomEditor;
using UnityEngine.Serialization;

public class GPEZipLineHandlerData : GameData
{
    public float timeToHoldJoystick = 0.5f;
    public float cooldownTimer = 0.05f;
    public float minimumYInputToCheck = 0.1f;
    public float colliderXSize = 1f;
    public float yOffsetAtEndPointOnThisZipline = 0f;

    public float yVisualOffsetAtEnd = 0f;
    public float ziplineMultiplocatorSpeed = 1f;
    public float timeBetweenCheck = 1f;
    public float ActiveBehaviourWhenPlayerisNear = 10f;
    public ProceduralKitSettingFrieze settingFrieze;
}
