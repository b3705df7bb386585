using System;

/// <summary>
/// Marks a field as gameplay inputs, picked by action name in the editor.
/// </summary>
public class GameplayInputNameAttribute : Attribute
{
}
