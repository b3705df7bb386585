using System;

/// <summary>
/// Marks an int field as a damage type, picked from the known damage types in the editor.
/// </summary>
public class DamageTypeAttribute : Attribute
{
}
