using System;

/// <summary>
/// Marks an int field as a status feedback, picked from the feedback list in the editor.
/// </summary>
public class StatuFeedbackAttribute : Attribute
{
}
