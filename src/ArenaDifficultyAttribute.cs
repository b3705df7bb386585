using System;

/// <summary>
/// Marks a field as an arena difficulty, picked from the known difficulties in the editor.
/// </summary>
public class ArenaDifficultyAttribute : Attribute
{
}
