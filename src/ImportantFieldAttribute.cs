using System;

/// <summary>
/// Marks a field that must be set in the editor (unless CanBeNull), shown as its settings say.
/// </summary>
public class ImportantFieldAttribute : Attribute
{
    public readonly ImportantFieldSettings settings;

    public ImportantFieldAttribute(ImportantFieldSettings settings = 0)
    {
        this.settings = settings;
    }
}
