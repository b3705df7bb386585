using System;

/// <summary>
/// Marks a string field as a state name, picked from the state machine's states in the editor.
/// </summary>
public class StateNameAttribute : Attribute
{
}
