using System;

/// <summary>
/// Marks a field as room categories, picked from the known categories in the editor.
/// </summary>
public class RoomCategoriesAttribute : Attribute
{
}
