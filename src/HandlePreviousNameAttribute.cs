using System;

/// <summary>
/// Gives the name a handle field had before, so that data saved under that name is read into it.
/// </summary>
public class HandlePreviousNameAttribute : Attribute
{
    public readonly string previousName;

    public HandlePreviousNameAttribute(string previousName)
    {
        this.previousName = previousName;
    }
}
