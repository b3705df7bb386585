using System;
using UnityEngine;

/// <summary>
/// The ground movement of the characters, with the data of falling through one-way platforms and
/// the animation it plays then.
/// </summary>
public class GroundControllerMovementClassic : GroundControllerMovement
{
    [Serializable] public class GroundCouple : FlagDataCouple<GroundControllerMovementClassicData> { }
    [Serializable] public class GroundFlagToData : FlagToDataList<GroundControllerMovementClassicData, GroundCouple> { }
    public GroundFlagToData allGroundData = new GroundFlagToData();

    public ControllerAnimation anim;
    public Rigidbody2D rigidB2D;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (allGroundData.DefaultData == null)
        {
            allGroundData.SetDefaultData(ScriptableObject.CreateInstance<GroundControllerMovementClassicData>());
        }
        if (anim == null)
        {
            anim = controller.GetComponentInChildren<ControllerAnimation>();
        }
        if (rigidB2D == null)
        {
            rigidB2D = controller.GetComponent<Rigidbody2D>() ?? controller.gameObject.AddComponent<Rigidbody2D>();
        }
    }
}
