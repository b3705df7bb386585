using System;

/// <summary>
/// Marks a field as controller tags, picked from the known tags in the editor.
/// </summary>
public class ControllerTagsAttribute : Attribute
{
}
