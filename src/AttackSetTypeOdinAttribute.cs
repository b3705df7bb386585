using System;

/// <summary>
/// Marks an int field as an attack set type, picked from the known types in the editor.
/// </summary>
public class AttackSetTypeOdinAttribute : Attribute
{
}
