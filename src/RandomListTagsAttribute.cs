using System;

/// <summary>
/// Marks a string field as a random list tag, picked from the known tags in the editor.
/// </summary>
public class RandomListTagsAttribute : Attribute
{
}
