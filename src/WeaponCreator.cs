using UnityEngine;

/// <summary>
/// The editor tool that makes the assets of a new weapon; in a game build it does nothing.
/// </summary>
public abstract class WeaponCreator : ScriptableObject
{
    public abstract void CreateAssets();

    public abstract void CopyWeapon();
}
