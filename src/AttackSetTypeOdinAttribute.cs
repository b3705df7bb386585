using System;

/// <summary>
/// Marks an int field that holds an attack set type of AttackSetTypeList.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class AttackSetTypeOdinAttribute : Attribute
{
}
