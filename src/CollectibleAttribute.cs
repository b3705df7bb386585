using System;

/// <summary>
/// Marks an int field as a collectible id, picked from the collectible list in the editor.
/// </summary>
public class CollectibleAttribute : Attribute
{
}
