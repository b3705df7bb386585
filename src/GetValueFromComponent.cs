using System;
using Magic;
using Magic.Gameplay;
using UnityEngine;

/// <summary>
/// Reads a value off a controller for whoever needs one of the type GetTypeValue names; each
/// subclass answers the getter of its type.
/// </summary>
public abstract class GetValueFromComponent : GameData
{
    public abstract Type GetTypeValue();

    public virtual Vector3 GetVector3(ControllerMovement Ctrlmove)
    {
        throw new NotSupportedException(GetType().Name + " gives no Vector3");
    }

    public virtual Texture GetTexture(ControllerMovement move)
    {
        throw new NotSupportedException(GetType().Name + " gives no Texture");
    }
}
