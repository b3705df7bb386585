/*
 * Bit flags for an important field's display; values combine, e.g. 5 is ShowArray with CanBeNull.
 */
using System;

[Flags]
public enum ImportantFieldSettings
{
    ShowArray = 1,
    EXPANDED_NOT_EDITABLE = 2,
    CanBeNull = 4
}
