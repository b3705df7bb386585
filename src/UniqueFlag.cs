using UnityEngine;

/// <summary>
/// A flag of which a controller holds one per category at a time, such as one weapon per slot.
/// </summary>
public class UniqueFlag : Flag
{
    [UniqueFlagCategory]
    public string category = "";

    public override string GetCategory => category;
}
