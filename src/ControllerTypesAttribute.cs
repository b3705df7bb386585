using System;

/// <summary>
/// Marks a string field as a controller type, picked from the known types in the editor.
/// </summary>
public class ControllerTypesAttribute : Attribute
{
}
