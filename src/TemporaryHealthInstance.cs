using System;

/// <summary>
/// Life added on top of the maximum for a while; it goes first when damage is taken.
/// </summary>
[Serializable]
public class TemporaryHealthInstance
{
    public float amount;

    public void OnBeforeSave()
    {
    }

    public void OnAfterLoad()
    {
        if (amount < 0)
            amount = 0;
    }
}
