/*
 * Settings for OverlapTriggerBehavior: an optional controller-type filter, the push distance per
 * physics step, and which axes may move.
 */
using Magic.Helpers;
using MDS.Serialization;

public class OverlapTriggerData : GameData
{
    public bool checkControllerType;

    [ControllerTypes]
    public string acceptedType;

    public float moveSpeedByFrame = 0.5f;
    public bool moveOnX = true;
    public bool moveOnY = true;
}
