using System;

/// <summary>
/// Marks an int field that holds DamageReceiver.StatusType bits.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class DamageTypeAttribute : Attribute
{
}
