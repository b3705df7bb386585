using System;

/// <summary>
/// Marks a field as spawner categories, picked from the known categories in the editor.
/// </summary>
public class SpawnerCategoriesAttribute : Attribute
{
}
