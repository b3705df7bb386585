using System;

/// <summary>
/// Marks a string field as a unique flag category, picked from the known categories in the editor.
/// </summary>
public class UniqueFlagCategoryAttribute : Attribute
{
}
