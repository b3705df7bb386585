using System;

/// <summary>
/// Marks an int field that holds a feedback index of StatusFeedbackDataList.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class StatuFeedbackAttribute : Attribute
{
}
