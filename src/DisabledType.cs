using System;

/// <summary>
/// The level at which an input is disabled. A stored level disables the input for a query whose
/// level is below it: None never disables, NeverDisable is read through every level.
/// </summary>
[Serializable]
public enum DisabledType
{
    None,
    All,
    NeverDisable
}
